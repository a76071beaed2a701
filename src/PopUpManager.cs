using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's popup root and the stack of open popups. The back key closes the top popup; with no
/// popup open it runs aOnQuitDelegate, or else asks the lobby to handle the escape (quit confirm).
/// </summary>
public class PopUpManager : MonoBehaviour
{
	public delegate void OnQuitDelegate();

	public KeyCode vBackButtonKeyCode = KeyCode.Escape;

	private static PopUpManager sMain = null;
	private List<PopUpManagerObject> mItemList = new List<PopUpManagerObject>();

	public static PopUpManager main { get { return sMain; } }

	public OnQuitDelegate aOnQuitDelegate { get; set; }

	public int aStackCount { get { return mItemList.Count; } }

	void Awake()
	{
		sMain = this;
	}

	void OnDestroy()
	{
		if (sMain == this)
		{
			sMain = null;
		}
	}

	void Update()
	{
		if (Input.GetKeyUp(vBackButtonKeyCode))
		{
			OnBackButton();
		}
	}

	public void PushItem(PopUpManagerObject pItem)
	{
		mItemList.Remove(pItem);
		mItemList.Add(pItem);
	}

	public void RemoveItem(PopUpManagerObject pItem)
	{
		mItemList.Remove(pItem);
	}

	public PopUpManagerObject PeekItem()
	{
		return mItemList.Count > 0 ? mItemList[mItemList.Count - 1] : null;
	}

	/// <summary>
	/// Destroys every open popup without running its close handling.
	/// </summary>
	public void ClearItem()
	{
		foreach (PopUpManagerObject lItem in mItemList.ToArray())
		{
			if (lItem != null)
			{
				Destroy(lItem.gameObject);
			}
		}
		mItemList.Clear();
	}

	/// <summary>
	/// A popup with vIgnoreBackBtn keeps the back key to itself and stays open.
	/// </summary>
	public void OnBackButton()
	{
		PopUpManagerObject lTop = PeekItem();
		if (lTop != null)
		{
			if (!lTop.vIgnoreBackBtn)
			{
				Logger.Log("OnBackButton() close - " + lTop);
				lTop.OnClickDestroy();
			}
			return;
		}

		if (aOnQuitDelegate != null)
		{
			aOnQuitDelegate();
			return;
		}

		if (GameManager.main != null)
		{
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_ESCAPE));
		}
	}
}

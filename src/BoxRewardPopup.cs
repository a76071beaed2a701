/*
 * Loads and shows the treasure box lines, and sends the box requests: start, claim, open at once,
 * one more and watch an ad. On enable it fetches the line list, and a successful answer is stored
 * in vUserData. Each request method sends one HTTP call and stores a successful answer in
 * vUserData. _OnResponse then reports any error and rebuilds the buttons through Init, so the
 * buttons always follow the user data. Claims also play the opening effect.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Treasure box lines: one button per line. A finished box is claimed with a click; any other box
/// opens its detail popup (start, open at once, ad). Each answer updates the lines and the buttons.
/// </summary>
public class BoxRewardPopup : PopUpManagerObject
{
	public BoxRewardButton[] arrButtons;

	public override void OnEnable()
	{
		base.OnEnable();

		GameManager.main.vHttpNetwork.Request_GetBoxRewardList(delegate (int pError, object pResult) {
			if (pError == 0)
			{
				GameManager.main.vUserData.OnRecvBoxRewardList(pResult);
			}
			// Init runs on failure too, so the buttons show whatever box data the user data
			// already held.
			Init();
		});
	}

	/// <summary>
	/// Before the treasure box tutorial is cleared the buttons show the tutorial box.
	/// </summary>
	public void Init()
	{
		for (int i = 0; i < arrButtons.Length; i++)
		{
			if (GameManager.main.vTutorialMgr.aIsClearTreasureBoxOpen)
			{
				arrButtons[i].Init((byte)i);
			}
			else
			{
				arrButtons[i].InitTutorial();
			}
		}
	}

	public void OnClickBox(int pLineID)
	{
		GameUserData.GameBoxRewardData lData = GameManager.main.vUserData.GetBoxRewardById((byte)pLineID);
		// An id with no line in the user data does nothing: no request and no popup.
		if (lData == null)
		{
			return;
		}

		if (lData.aCanReceiveReward)
		{
			// False means the box is claimed normally, with no diamonds spent.
			RequestGetBoxReward(lData.vLineID, false);
		}
		else
		{
			_OpenTreasureBox(CSVTableSingleton<JumpBoxRewardSpecTable>.@get.GetSpec(lData.aBoxRewardID), lData);
		}
	}

	public void OnClickBoxListInfo(JumpBoxRewardSpec pSpec)
	{
		_OpenTreasureBox(pSpec, null);
	}

	public void OnTutorialOpenTreasureBox()
	{
		// Index 2 is fixed, so the tutorial needs at least three buttons.
		arrButtons[2].InitTutorialComplete();
	}

	public void RequestStartBoxReward(byte pLineID)
	{
		GameManager.main.vHttpNetwork.Request_ReqStartBoxReward(pLineID, delegate (int pError, object pResult) {
			if (pError == 0)
			{
				GameManager.main.vUserData.OnRecvStartBoxReward(pResult);
			}
			_OnResponse(pError);
		});
	}

	/// <summary>
	/// pImmediately opens a box still in its cooltime for diamonds.
	/// </summary>
	public void RequestGetBoxReward(byte pLineID, bool pImmediately)
	{
		// The image id is read when the request is sent, not when the answer arrives.
		int lBoxPrefabID = GameManager.main.vUserData.GetBoxRewardById(pLineID).aImgPrefabID;
		GameNetworkProtocol.OnResponseDelegate lOnResponse = delegate (int pError, object pResult) {
			if (pError == 0)
			{
				_OnRecvBoxReward(lBoxPrefabID, (Dictionary<string, object>)pResult);
			}
			_OnResponse(pError);
		};

		if (pImmediately)
		{
			GameManager.main.vHttpNetwork.Request_GetImmediatelyBoxReward(pLineID, lOnResponse);
		}
		else
		{
			GameManager.main.vHttpNetwork.Request_GetBoxReward(pLineID, lOnResponse);
		}
	}

	public void RequestOneMoreBoxReward(byte pLineID)
	{
		int lBoxPrefabID = GameManager.main.vUserData.GetBoxRewardById(pLineID).aImgPrefabID;
		GameManager.main.vHttpNetwork.Request_ReqOneMoreBoxReward(pLineID, delegate (int pError, object pResult) {
			if (pError == 0)
			{
				_OnRecvBoxReward(lBoxPrefabID, (Dictionary<string, object>)pResult);
			}
			_OnResponse(pError);
		});
	}

	public void RequestWatchAd(byte pLineID)
	{
		GameManager.main.vHttpNetwork.Request_TreasureBoxWatchAd(pLineID, delegate (int pError, object pResult) {
			if (pError == 0)
			{
				GameManager.main.vUserData.OnRecvWatchAdFlag((Dictionary<string, object>)pResult);
			}
			_OnResponse(pError);
		});
	}

	private void _OnRecvBoxReward(int pBoxPrefabID, Dictionary<string, object> pResult)
	{
		int lGold;
		int lDiamond;
		// The reward is applied first; the user info then gives the gold and diamond totals passed
		// to the effect.
		GameManager.main.vUserData.OnRecvGetReward(pResult);
		GameManager.main.vUserData.OnRecvBoxRewardUserInfo(pResult, out lGold, out lDiamond);

		BoxRewardOpenMgr lOpenMgr = FindObjectOfType<BoxRewardOpenMgr>();
		// Without a BoxRewardOpenMgr in the scene no effect plays, but the data above is already
		// updated.
		if (lOpenMgr != null)
		{
			lOpenMgr.StartBoxEffect(pBoxPrefabID, lGold, lDiamond, pResult);
		}
	}

	private void _OnResponse(int pError)
	{
		if (pError != 0)
		{
			// Any nonzero code is shown as it stands.
			CommonPopup.MessageBox(string.Format("UNKNOWN ERROR : {0}", pError), null, UIPopupState.OK, UIPopupImageList.WARNING);
		}
		Init();
	}

	private void _OpenTreasureBox(JumpBoxRewardSpec pSpec, GameUserData.GameBoxRewardData pData)
	{
		PopupOpenTreasureBox lPopup = ObjectUtil.InstantiateComponentObject<PopupOpenTreasureBox>("Prefabs0/Popup/Popup_OpenTreasureBox");
		// pData is null when the popup comes from the list info, so it has only the spec to show.
		lPopup.Init(this, pSpec, pData);
	}
}

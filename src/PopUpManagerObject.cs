using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every popup. While enabled it sits on PopUpManager's stack; with vSetTransformActive it
/// places itself under the popup root on every enable.
/// </summary>
public class PopUpManagerObject : MonoBehaviour
{
	public const float cDepthPerPopup = -15f;

	public Button vCloseBtn;
	public bool vActiveCloseBtn = false;
	public bool vIgnoreBackBtn = false;
	public bool vSetTransformActive = true;

	public onClickCallback vCancelAction;

	public virtual void OnEnable()
	{
		if (PopUpManager.main != null)
		{
			PopUpManager.main.PushItem(this);
		}

		if (vSetTransformActive)
		{
			SetTransform(gameObject);
		}
	}

	public virtual void OnDisable()
	{
		if (PopUpManager.main != null)
		{
			PopUpManager.main.RemoveItem(this);
		}
	}

	/// <summary>
	/// Without a parent the popup goes under the popup root, in front of the popups below it.
	/// </summary>
	public void SetTransform(GameObject pPopupObject, Transform pParent = null)
	{
		if (pParent == null && PopUpManager.main != null)
		{
			pParent = PopUpManager.main.transform;
		}

		pPopupObject.transform.SetParent(pParent, false);
		pPopupObject.transform.localScale = Vector3.one;
		pPopupObject.transform.localPosition = new Vector3(0f, 0f, (PopUpManager.main != null ? PopUpManager.main.aStackCount : 0) * cDepthPerPopup);
	}

	/// <summary>
	/// Shows the close button only when vActiveCloseBtn is set.
	/// </summary>
	public void UpdatePopupImgSize()
	{
		if (vCloseBtn != null)
		{
			vCloseBtn.gameObject.SetActive(vActiveCloseBtn);
		}
	}

	/// <summary>
	/// Closing from the close button or the back key counts as cancel.
	/// </summary>
	public virtual void OnClickDestroy()
	{
		onClickCallback lCancelAction = vCancelAction;
		vCancelAction = null;

		Destroy(gameObject);

		if (lCancelAction != null)
		{
			lCancelAction(UIPopupState.CANCEL);
		}
	}
}

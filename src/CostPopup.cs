/*
 * Shows a confirm-with-cost popup instantiated from a Resources prefab. It sets title, message,
 * cost icon and cost text, and skins the OK button and cost outline by style. OK destroys the
 * popup and then runs the stored callback; Cancel only destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CostPopup : PopUpManagerObject
{
	public enum COST_BUTTON_STYLE
	{
		NORMAL,
		EXPENSIVE
	}

	public Text vTitle;

	public Text vMessage;

	public ButtonMain vOkButton;

	public Image vIcon;

	public Text vCost;

	public Sprite vSprGold;

	public Sprite vSprDiamond;

	public Sprite vBtnSprNormal;

	public Sprite vBtnSprNormalOver;

	public Sprite vBtnSprExpensive;

	public Sprite vBtnSprExpensiveOver;

	public Color vNormalOutlineColor;

	public Color vExpensiveOutlineColor;

	private Action mOnOkDelegate;


	public static GameObject CostMessageBox(string pTitle, string pMessage, GiftItem.GIFT_TYPE pCostType, int pCostValue, Action pOkDelegate, COST_BUTTON_STYLE pBtnStyle)
	{
		GameObject prefab = Resources.Load("Prefabs0/Popup/Popup_Cost") as GameObject;
		CostPopup popup = UnityEngine.Object.Instantiate(prefab).GetComponent<CostPopup>();
		popup.vTitle.text = pTitle;
		popup.vMessage.text = pMessage;
		popup.mOnOkDelegate = pOkDelegate;
		// Cost type 0 shows the gold sprite, and any other type shows diamond. A cost of 0 shows
		// "FREE". Other values use N0 grouping, so 12500 becomes "12,500" under a comma-grouping
		// culture.
		popup.vIcon.sprite = ((pCostType != 0) ? popup.vSprDiamond : popup.vSprGold);
		popup.vCost.text = ((pCostValue != 0) ? pCostValue.ToString("N0") : "FREE");
		if (pBtnStyle == COST_BUTTON_STYLE.EXPENSIVE)
		{
			Shadow shadow = popup.vCost.GetComponent<Shadow>();
			// One colour goes to both the Outline and Shadow effects. The button's normal sprite
			// is also set as its current image, and hover and press share the second sprite.
			Color color = (popup.vCost.GetComponent<Outline>().effectColor = popup.vExpensiveOutlineColor);
			shadow.effectColor = color;
			popup.vOkButton.vTargetButtonImg.sprite = (popup.vOkButton.vNormalImg = popup.vBtnSprExpensive);
			popup.vOkButton.vHoverImg = (popup.vOkButton.vPressImg = popup.vBtnSprExpensiveOver);
		}
		else
		{
			Shadow shadow = popup.vCost.GetComponent<Shadow>();
			Color color = (popup.vCost.GetComponent<Outline>().effectColor = popup.vNormalOutlineColor);
			shadow.effectColor = color;
			popup.vOkButton.vTargetButtonImg.sprite = (popup.vOkButton.vNormalImg = popup.vBtnSprNormal);
			popup.vOkButton.vHoverImg = (popup.vOkButton.vPressImg = popup.vBtnSprNormalOver);
		}
		return null;
	}

	public void OnClickOK()
	{
		// Destroy is deferred to the end of the frame, so the callback still runs after it.
		UnityEngine.Object.Destroy(base.gameObject);
		if (mOnOkDelegate != null)
		{
			mOnOkDelegate();
		}
	}

	public void OnClickCancel()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}

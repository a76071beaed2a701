/*
 * Shows a selection panel for one accessory item. SetAccItem moves the grade highlight from the
 * previously selected item to the new one, fills a tooltip that is created on first use, and
 * mirrors the info block to the left or right. It then resets the buttons, so callers that need
 * them call SetButtons afterwards to store the click callbacks and size the background. While an
 * item is selected, LateUpdate keeps the panel on that item's position. OnClickClose clears the
 * selection and deactivates the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AccItemSelect : MonoBehaviour
{
	public RectTransform vBgTran;
	public Button vCraftButton;
	public Button vActionButton;
	public Text vActionText;
	public Transform vInfoTran;
	public GameObject vResourceTooltip;

	public AccItem aLastSelectedAccItem
	{
		get;
		private set;
	}

	Action mClickActionDelegate;
	Action mClickCraftDelegate;
	AccItemTooltip mTooltip;

	public void SetAccItem(AccItem pAccItem, bool pRightInfo = true)
	{
		CheckInitialized();

		// Items whose spec sets aAlwaysGradeEffect keep their highlight, so only other items are
		// switched off when the selection moves.
		if (aLastSelectedAccItem != null && aLastSelectedAccItem.aAccSpec.aAlwaysGradeEffect == false)
			aLastSelectedAccItem.HideGradeEffect();	// 원래 보여주던거 꺼주고

		// An item with a serial of 0L is selected without turning on a highlight.
		if (pAccItem.aAccSN != 0L)
			pAccItem.ShowGradeEffect((int)pAccItem.aAccSpec.aGrade, false);	// 이쪽껀 켜주기

		aLastSelectedAccItem = pAccItem;

		mTooltip.SetAccSpec(pAccItem.aAccSpec);

		Vector3 pos = vInfoTran.localPosition;
		// Taking the absolute value first means the side depends only on pRightInfo. With x =
		// -120, right gives 120 and left gives -120, whichever side was used before.
		pos.x = Mathf.Abs(pos.x);
		if (pRightInfo == false)
		{
			pos.x *= -1f;
		}
		vInfoTran.localPosition = pos;

		// Both buttons are hidden and their callbacks cleared on every selection.
		SetButtons(false, null, false, String.Empty, null);
	}

	public void SetButtons(bool pUseCraft, Action pClickCraftDelegate, bool pUseAction, string pActionText, Action pClickActionDelegate)
	{
		vCraftButton.gameObject.SetActive(pUseCraft);
		mClickCraftDelegate = pClickCraftDelegate;
		vActionButton.gameObject.SetActive(pUseAction);
		vActionText.text = pActionText;
		mClickActionDelegate = pClickActionDelegate;

		// The background height follows the visible button count: 194 with none, 248 with one, 316
		// with both.
		if (pUseCraft && pUseAction)
		{
			vBgTran.sizeDelta = new Vector2(176f, 316f);
		}
		else if (pUseCraft == false && pUseAction == false)
		{
			vBgTran.sizeDelta = new Vector2(176f, 194f);
		}
		else
		{
			vBgTran.sizeDelta = new Vector2(176f, 248f);
		}
	}

	public void OnClickAction()
	{
		if (mClickActionDelegate != null)
			mClickActionDelegate();
	}

	public void OnClickCraft()
	{
		if (mClickCraftDelegate != null)
			mClickCraftDelegate();
	}

	public void OnClickClose()
	{
		if (aLastSelectedAccItem != null && aLastSelectedAccItem.aAccSpec.aAlwaysGradeEffect == false)
			aLastSelectedAccItem.HideGradeEffect();

		mClickActionDelegate = null;
		aLastSelectedAccItem = null;
		gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		if (aLastSelectedAccItem == null)
			return;

		transform.position = aLastSelectedAccItem.transform.position;
	}

	void CheckInitialized()
	{
		if (mTooltip == null)
		{
			// The tooltip is instantiated once from vResourceTooltip under vInfoTran and then
			// reused for every selection.
			mTooltip = ObjectUtil.AddChildMaintainLocalTran(vInfoTran, vResourceTooltip).GetComponent<AccItemTooltip>();
		}
	}
}

/*
 * Fills a tooltip panel from an accessory spec with the localized name, the grade text and "label
 * : value" lines for effect, condition and character limit. Setting a spec always hides the action
 * button. ShowActionButton turns the button back on, adjusts the background height and stores the
 * callback that OnClickAction invokes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AccItemTooltip : MonoBehaviour
{
	public LocalizingText vName;
	public Text vGrade;
	public Text vCharacter;
	public Text vShortEffect;
	public Text vShortCondition;
	public RectTransform vBgTran;
	public Button vActionButton;

	Action mClickActionDelegate;

	public void SetAccSpec(JumpAccSpec pAccSpec)
	{
		vName.aKey = pAccSpec.GetAccNameLocalizingKey();
		vName.UpdateText();

		vShortEffect.text = string.Format("{0} : {1}", LocalizingTable.@get.GetLocalizingText("AccDetail_Desc_Effect"), pAccSpec.GetShortEffectString());
		vShortCondition.text = string.Format("{0} : {1}", LocalizingTable.@get.GetLocalizingText("AccDetail_Desc_Condition"), pAccSpec.GetShortConditionString());
		vCharacter.text = string.Format("{0} : {1}", LocalizingTable.@get.GetLocalizingText("AccDetail_Desc_Limit"), LocalizingTable.@get.GetLocalizingText(pAccSpec.GetCharacterLocalizingKey()));
		vGrade.text = pAccSpec.GetGradeBraceString();

		ShowActionButton(false);
	}

	public void ShowActionButton(bool pState, Action pClickActionDelegate = null)
	{
		// 버튼 보일때는 높이 조정
		var size = vBgTran.sizeDelta;
		// Only the height changes, so the width stays as authored: 246 with the button and 176
		// without.
		size.y = pState ? 246 : 176;
		vBgTran.sizeDelta = size;

		vActionButton.gameObject.SetActive(pState);
		// Hiding the button with the default argument also drops the old callback, so a later
		// OnClickAction does nothing.
		mClickActionDelegate = pClickActionDelegate;
	}

	public void OnClickAction()
	{
		if (mClickActionDelegate != null)
			mClickActionDelegate();
	}
}

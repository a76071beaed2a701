using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Detail of one treasure box: its name and opening time, and the actions its line allows now
/// (start opening, open at once for diamonds, shorten the time by an ad). Without a line it only
/// shows the box.
/// </summary>
public class PopupOpenTreasureBox : PopUpManagerObject
{
	public Text vTitle;
	public Text vTime;
	public Text vSkipCost;
	public GameObject vOpenButton;
	public GameObject vSkipButton;
	public GameObject vWatchAdButton;

	private BoxRewardPopup mBoxRewardPopup;
	private GameUserData.GameBoxRewardData mData;

	public void Init(BoxRewardPopup pBoxRewardPopup, JumpBoxRewardSpec pSpec, GameUserData.GameBoxRewardData pData)
	{
		mBoxRewardPopup = pBoxRewardPopup;
		mData = pData;

		vTitle.text = pSpec.GetBoxNameString();
		vTime.text = StringBuilderUtil.@get.GetSecToTimeString(pSpec.aCooltimeSec);

		bool lCoolTime = mData != null && mData.aIsCoolTime;
		vOpenButton.SetActive(mData != null && !lCoolTime && GameManager.main.vUserData.GetNowActiveBox() == null);
		vSkipButton.SetActive(lCoolTime);
		vWatchAdButton.SetActive(lCoolTime && mData.vWatchAd == 0);
		if (lCoolTime)
		{
			vTime.text = StringBuilderUtil.@get.GetRemainTimeString(mData.vCooltime);
			vSkipCost.text = StringBuilderUtil.@get.GetNumberComma(mData.aSkipCost);
		}
	}

	public void OnClickOpen()
	{
		mBoxRewardPopup.RequestStartBoxReward(mData.vLineID);
		OnClickDestroy();
	}

	public void OnClickSkip()
	{
		mBoxRewardPopup.RequestGetBoxReward(mData.vLineID, true);
		OnClickDestroy();
	}

	public void OnClickWatchAd()
	{
		mBoxRewardPopup.RequestWatchAd(mData.vLineID);
		OnClickDestroy();
	}
}

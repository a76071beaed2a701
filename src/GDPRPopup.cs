using UnityEngine;

/// <summary>
/// GDPR consent. Opened while loading it can only be left by agreeing; from the options it is an
/// ordinary popup.
/// </summary>
public class GDPRPopup : PopUpManagerObject
{
	public enum GDPR_AGREE_POPUP_TYPE
	{
		LOADING = 0,
		OPTION,
	}

	private GDPR_AGREE_POPUP_TYPE mType;
	private bool mIsAgreeClick = false;

	public void Init(GDPR_AGREE_POPUP_TYPE pType)
	{
		mType = pType;
		mIsAgreeClick = false;

		vIgnoreBackBtn = (mType == GDPR_AGREE_POPUP_TYPE.LOADING);
		vActiveCloseBtn = (mType == GDPR_AGREE_POPUP_TYPE.OPTION);
		UpdatePopupImgSize();
	}

	public bool IsAgreeClick()
	{
		return mIsAgreeClick;
	}

	public void OnClickAgree()
	{
		Logger.Log("OnClickAgree - " + mType + " - " + this);
		mIsAgreeClick = true;

		Destroy(gameObject);
	}
}

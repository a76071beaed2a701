/*
 * Offers either a Facebook login or a feed share, each with its reward, on behalf of an
 * OfferWallPopup. Init stores the type and the owner, shows the panel that matches the type, and
 * writes both reward amounts, comma-formatted, from JumpFreeChargeSpecTable. Each button closes
 * this popup first and then calls the matching OfferWallPopup method, so Init must run before any
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

public class FaceBookPopup : PopUpManagerObject {
	public enum E_POPUP_TYPE {
		LOGIN,

		SHARE
	}

	public E_POPUP_TYPE aPopupType { get; private set; }

	public OfferWallPopup aOfferWallPopup { get; private set; }

	public GameObject vPanelLogin;
	public GameObject vPanelShare;

	public Text vTextLoginReward;
	public Text vTextShareReward;

	private void Awake() {
		if (vPanelLogin == null) {
			Logger.LogError("vPanelLogin is empty - " + this);
		}
		if (vPanelShare == null) {
			Logger.LogError("vPanelShare is empty - " + this);
		}
		if (vTextLoginReward == null) {
			Logger.LogError("vTextLoginReward is empty - " + this);
		}
		if (vTextShareReward == null) {
			Logger.LogError("vTextShareReward is empty - " + this);
		}
	}
	// Use this for initialization
	private void Start() {
	}

	// Update is called once per frame
	private void Update() {
	}

	public void OnClickLogin() {
		Logger.Log("OnClickLogin() - ");

		OnClickDestroy();

		aOfferWallPopup.LoginFaceBook();
	}

	public void OnClickShare() {
		Logger.Log("OnClickShare() - ");

		OnClickDestroy();

		aOfferWallPopup.ShareFeedFaceBook();
	}

	public void Init(E_POPUP_TYPE pPopupType, OfferWallPopup pOfferwallPopup) {
		aPopupType = pPopupType;
		aOfferWallPopup = pOfferwallPopup;

		switch (aPopupType) {
			case E_POPUP_TYPE.LOGIN:
				vPanelLogin.SetActive(true);
				vPanelShare.SetActive(false);

				break;
			case E_POPUP_TYPE.SHARE:
				vPanelLogin.SetActive(false);
				vPanelShare.SetActive(true);

				break;
			// Any unlisted type falls back to the login panel.
			default:
				vPanelLogin.SetActive(true);
				vPanelShare.SetActive(false);

				break;
		}

		// Spec 3 supplies the login reward and spec 4 the share reward. Both are filled in
		// whatever the popup type.
		JumpFreeChargeSpec lJumpFreeChargeSpec = CSVTableSingleton<JumpFreeChargeSpecTable>.@get.GetSpec(3);
		vTextLoginReward.text = StringBuilderUtil.@get.GetNumberComma(lJumpFreeChargeSpec.aRewardValue);

		lJumpFreeChargeSpec = CSVTableSingleton<JumpFreeChargeSpecTable>.@get.GetSpec(4);
		vTextShareReward.text = StringBuilderUtil.@get.GetNumberComma(lJumpFreeChargeSpec.aRewardValue);
	}
}

/*
 * Builds a generic message box from a prefab in Resources and routes its button clicks to caller
 * callbacks. MessageBox instantiates the prefab and attaches it through PopUpManagerObject. It
 * then sets the localized title and the message, picks the center image and the visible buttons,
 * and stores up to three callbacks. A click goes through callDelegte, which runs the matching
 * callback, clears all callbacks and destroys the popup. The button, label, sprite and image lists
 * are indexed by enum values cast to int, so their inspector order must follow those enums.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CommonPopup : MonoBehaviour {
	[Header("#####  Common Popup")]
	public Text vTitle;
	public Text vMessageLabel;

	[Header("#####  Buttons")]
	public Image[] vArrButtons;
	public Text[] vArrButtonsLabel;

	[Header("#####  Center Images")]
	public Image vCenterImage;


	public List<Sprite> vButtonsSpriteList;
	public List<Sprite> vCenterImageList;

	private onClickCallback okCallbackButton;
	private onClickCallback cancelCallbackButton;
	private onClickCallback thirdCallbackButton;

	private bool mDestroying = false;

	public string aTitle { set { vTitle.text = value; } }
	public string aContents { set { vMessageLabel.text = value; } }

	/// <summary>
	/// Logs an error and returns null if the prefab fails to load, cannot be instantiated, or lacks
	/// the PopUpManagerObject or CommonPopup component. When pKey is given, its localized text
	/// replaces pMessage entirely.
	/// </summary>
	public static CommonPopup MessageBox(string pMessage, string pKey = null, UIPopupState pState = UIPopupState.OK, UIPopupImageList pImageSource = UIPopupImageList.NONE,
		Transform pParentUI = null, onClickCallback pOKCallback = null, onClickCallback pCancelCallback = null, onClickCallback pThirdCallback = null) {
		string lPrefabPath = "Prefabs0/Popup/Popup_Common";

		GameObject lPopup = Resources.Load(lPrefabPath) as GameObject;
		if (lPopup == null) {
			Logger.LogError("common popup resource is null!");

			return null;
		}

		GameObject lPopupObject = Object.Instantiate(lPopup);
		if (lPopupObject == null) {
			Logger.LogError("common popup Instantiate is null!");

			return null;
		}

		PopUpManagerObject lPopupInstace = lPopupObject.GetComponent<PopUpManagerObject>();
		if (lPopupInstace == null) {
			Logger.LogError("common popup PopUpManagerObject is null!");

			return null;
		}

		lPopupInstace.SetTransform(lPopupObject, pParentUI);

		// A non-null cancel callback is also placed on the PopUpManagerObject as vCancelAction, in
		// addition to the CommonPopup cancel slot set below.
		if (pCancelCallback != null) {
			lPopupInstace.vCancelAction = pCancelCallback;
		}

		CommonPopup lPopupScriptInstance = lPopupObject.GetComponent<CommonPopup>();
		if (lPopupScriptInstance == null) {
			Logger.LogError("common popup GetComponent is null!");

			return null;
		}

		lPopupScriptInstance.aTitle = LocalizingTable.@get.GetLocalizingText("Comm_PopUp_Title");

		if (pKey != null) {
			pMessage = LocalizingTable.@get.GetLocalizingText(pKey);
		}

		lPopupScriptInstance.aContents = pMessage;

		lPopupScriptInstance.SetChangeCenterImage(pImageSource, true);
		lPopupScriptInstance.SetButtonActive(pState);


		lPopupScriptInstance.SetDelegateFunction(pOKCallback, pCancelCallback, pThirdCallback);

		return lPopupScriptInstance;
	}

	/// <summary>
	/// Exactly three entries are expected in vArrButtons. Button i is shown when i is not greater
	/// than the state's integer value, so a value of 1 shows buttons 0 and 1. All buttons get the
	/// same size: 282 by 94 for OK or CANCEL, 100 by 94 for THIRD, and 1 by 1 for any other state.
	/// </summary>
	public void SetButtonActive(UIPopupState pState) {
		Vector2 lBtnSizeDelta = Vector2.one;

		if (pState == UIPopupState.OK) {
			lBtnSizeDelta = new Vector2(282, 94);
		}
		else if (pState == UIPopupState.CANCEL) {
			lBtnSizeDelta = new Vector2(282, 94);
		}
		else if (pState == UIPopupState.THIRD) {
			lBtnSizeDelta = new Vector2(100, 94);
		}

		int lButtonNum = (int)pState;

		for (int i = 0; i < 3; ++i) {
			vArrButtons[i].gameObject.SetActive(i <= lButtonNum);

			vArrButtons[i].rectTransform.sizeDelta = lBtnSizeDelta;
		}
	}

	public void OnClickedOk() {
		callDelegte(UIPopupState.OK);
	}

	public void OnClickedCancel() {
		callDelegte(UIPopupState.CANCEL);
	}

	public void OnClickedThird() {
		callDelegte(UIPopupState.THIRD);
	}

	/// <summary>
	/// Only the callback for the clicked state runs, and a null one is skipped. The popup is
	/// destroyed in every case.
	/// </summary>
	protected void callDelegte(UIPopupState state) {
		if (mDestroying == false) {
			if (state == UIPopupState.OK && okCallbackButton != null) {
				okCallbackButton(state);
			}
			else if (state == UIPopupState.CANCEL && cancelCallbackButton != null) {
				cancelCallbackButton(state);
			}
			else if (state == UIPopupState.THIRD && thirdCallbackButton != null) {
				thirdCallbackButton(state);
			}

			mDestroying = true;

			_OnAnivatorDestroy();
		}
	}

	/// <summary>
	/// If a key is given and the label has a LocalizingText, the key goes to that component and
	/// pString is ignored. If a key is given but there is no such component, the key is looked up
	/// in the table. Without a key, pString is shown as given.
	/// </summary>
	public void SetChangeLabelButton(UIPopupState pState, string pString, string pStringKey = null) {
		if (pStringKey != null) {
			LocalizingText lLocalizingText = vArrButtonsLabel[(int)pState].GetComponent<LocalizingText>();
			if (lLocalizingText != null) {
				lLocalizingText.aKey = pStringKey;
				lLocalizingText.UpdateText();

				return;
			}

			pString = LocalizingTable.@get.GetLocalizingText(pStringKey);
		}

		vArrButtonsLabel[(int)pState].text = pString;
	}

	public void SetChangeImageButton(UIPopupState pState, UIPopupButtonSpriteList pButtonType) {
		vArrButtons[(int)pState].sprite = vButtonsSpriteList[(int)pButtonType];
	}

	/// <summary>
	/// NONE hides the image. Any other value picks the sprite at that enum's index and can resize
	/// the image to the sprite's native size.
	/// </summary>
	public void SetChangeCenterImage(UIPopupImageList pImageType, bool pMakePixelPerfect) {
		if (pImageType == UIPopupImageList.NONE) {
			vCenterImage.gameObject.SetActive(false);
		}
		else {
			vCenterImage.sprite = vCenterImageList[(int)pImageType];

			if (pMakePixelPerfect) {
				vCenterImage.SetNativeSize();
			}

			vCenterImage.gameObject.SetActive(true);
		}
	}

	protected void SetDelegateFunction(onClickCallback pOKCallback, onClickCallback pCancelCallback, onClickCallback pThirdCallback) {
		okCallbackButton = pOKCallback;
		cancelCallbackButton = pCancelCallback;
		thirdCallbackButton = pThirdCallback;
	}

	/// <summary>
	/// Callbacks are cleared before the object is destroyed, so a later click finds nothing to
	/// invoke.
	/// </summary>
	protected void _OnAnivatorDestroy() {
		okCallbackButton = null;
		cancelCallbackButton = null;
		thirdCallbackButton = null;

		mDestroying = false;

		Destroy(this.gameObject);
	}
}

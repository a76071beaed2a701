/*
 * Sends a friend request to the account GUID the player types in, and shows the player's own GUID,
 * which Start fills in from GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class FindFriendPopup : PopUpManagerObject {
	public Text vInputAccountGUID;
	public Text vMyAccountGUID;

	private void Awake() {
		if (vInputAccountGUID == null) {
			Logger.LogError("vAccountGUID is empty - " + this);
		}
		if (vMyAccountGUID == null) {
			Logger.LogError("vMyAccountGUID is empty - " + this);
		}
	}

	// Use this for initialization
	private void Start() {
		vMyAccountGUID.text = GameManager.main.aAccountGuid;
	}

	// Update is called once per frame
	private void Update() {
	}

	public void OnRequestFriend() {
		Logger.Log("OnRequestFriend - " + this);

		// Leading and trailing whitespace is removed before both the self-check and the request.
		// An exact match with the player's own GUID stops the request with a warning.
		string lInputTrim = vInputAccountGUID.text.Trim();
		if (lInputTrim.Equals(GameManager.main.aAccountGuid)) {
			// 나의 계정입니다.
			CommonPopup.MessageBox("나의 계정입니다.", "Popup_CanNotRequest_MySelf", UIPopupState.OK, UIPopupImageList.WARNING);

			return;
		}

		string lRelationStatus = GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Request);
		GameManager.main.vHttpNetwork.Request_RequestFriend(
			lInputTrim, 
			lRelationStatus, 
			delegate (int pError, object pResult) {
				// The invite is logged and the popup closed for every response, including errors.
				// On error 0, a localized success message shows the trimmed GUID and the socket
				// server is told. Error 702 shows the Popup_NotFound_Friend warning, whose
				// localized text replaces the literal message. Any other error shows nothing.
				GameManager.main.vAnalytics.LogFriendInvite();

				OnClickDestroy();

				if (pError == 0) {
					string lMessage = string.Format(LocalizingTable.@get.GetLocalizingText("Popup_ReuqestFriend_Success"), lInputTrim);
					CommonPopup.MessageBox(lMessage);

					GameSocketNetwork.main.Request_AddFriend(lInputTrim, 0);
				} else if (pError == 702) {					// "존재하는 계정이 없습니다."
					CommonPopup.MessageBox("존재하는 계정이 없습니다.", "Popup_NotFound_Friend", UIPopupState.OK, UIPopupImageList.WARNING);
				}
			}
		);
	}
}

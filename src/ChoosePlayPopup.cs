/*
 * Asks the player whether to play a match that a friend has proposed. ChoosePlay must be called
 * first, to store the TopUserInfo owner and the friend record and to fill in the portrait, flag
 * and nickname. Each button destroys the popup, reports the answer over the socket, and calls
 * TopUserInfo.OnCloseChoosePlayPopup with the same result code.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChoosePlayPopup : PopUpManagerObject {
	public GameUserData.GameUserFriend aGameUserFriend { get; private set; }

	public TopUserInfo aTopUserInfo { get; private set; }

	public RawImage vPortrait;
	public Image vFlag;

	public Text vNickname;

	private void Awake() {
		if (vPortrait == null) {
			Logger.Log("vPortrait is empty - " + this);
		}
		if (vFlag == null) {
			Logger.Log("vFlag is empty - " + this);
		}
		if (vNickname == null) {
			Logger.Log("vNickname is empty - " + this);
		}
	}
	// Use this for initialization
	private void Start() {
	}

	// Update is called once per frame
	private void Update() {
	}

	public void OnRequestAccept() {
		Logger.Log("OnRequestAccept - " + this);

		// Destroy takes effect at the end of the frame, so the rest of this method still runs with
		// the fields intact.
		Destroy(this.gameObject);

		// A random unlocked character becomes the player character before the result is sent, so
		// the result carries the new choice. Code 0 marks acceptance, and the friend's ID is
		// passed back to TopUserInfo.
		GameManager.main.vUserData.SetPlayerCharacter(GameManager.main.vUserData.GetUnlockedCharacterRandom());
		GameSocketNetwork.main.Request_ResultFriendMatch(aGameUserFriend.vUserID, 0, GameManager.main.vUserData.aPlayerCharacter);
		aTopUserInfo.OnCloseChoosePlayPopup(0, aGameUserFriend.vUserID);
	}

	public void OnRequestReject() {
		Logger.Log("OnRequestReject - " + this);

		Destroy(this.gameObject);

		// Code 1 marks rejection. The current character is sent unchanged, and an empty ID goes
		// back to TopUserInfo.
		GameSocketNetwork.main.Request_ResultFriendMatch(aGameUserFriend.vUserID, 1, GameManager.main.vUserData.aPlayerCharacter);
		aTopUserInfo.OnCloseChoosePlayPopup(1, string.Empty);
	}

	public void ChoosePlay(TopUserInfo pTopUserInfo, GameUserData.GameUserFriend pGameUserFriend) {
		aTopUserInfo = pTopUserInfo;
		aGameUserFriend = pGameUserFriend;

		GamePlatformProtocol.PLATFORM_TYPE lPlatform = GamePlatform.ConvertPlatformType(aGameUserFriend.vPlatform);
		DownloadProfileImage vDownloadProfileImage = vPortrait.gameObject.GetComponent<DownloadProfileImage>();
		vDownloadProfileImage.SetProfileData(aGameUserFriend.vPlatformID, lPlatform);

		vFlag.sprite = Spawner.sGetCountryIcon(aGameUserFriend.vLocale);

		vNickname.text = string.Format(LocalizingTable.@get.GetLocalizingText("Popup_Choose_Play_Info"), string.Format("<color=#BC9880FF>{0}</color>", aGameUserFriend.vNickname));
	}
}

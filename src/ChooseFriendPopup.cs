/*
 * Shows a pending friend request from another user and lets the player accept or reject it. Init
 * must run first: it stores the friend record and the MatchingMgr and fills in the portrait, flag
 * and nickname, and both buttons read those properties. Either button sends an HTTP
 * relation-status request through RequestRequestFriend, which hides the popup at once without
 * waiting for the reply. The reply callback changes local state only when the error code is 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseFriendPopup : MonoBehaviour {
	public GameUserData.GameUserFriend aGameUserFriend { get; private set; }

	public MatchingMgr aMatchingMgr { get; private set; }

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

	/// <summary>
	/// Acceptance is sent as the Following status. On success the add-friend button on MatchingMgr
	/// is hidden, the cached friend record is set to Following, and the socket server is told of
	/// the acceptance.
	/// </summary>
	public void OnRequestAccept() {
		string lRelationStatus = GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Following);
		RequestRequestFriend(
			lRelationStatus,
			delegate (int pError, object pResult) {
				if (pError == 0) {
					aMatchingMgr.buttonAddFriend.SetActive(false);

					aGameUserFriend.vRelationStatus = GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Following);

					GameSocketNetwork.main.Request_AcceptFriend(aGameUserFriend.vUserID);
				}
			}
		);
	}

	/// <summary>
	/// Rejection is sent as the Reject status. On success the friend is removed from the local user
	/// data; on any error nothing changes locally.
	/// </summary>
	public void OnRequestReject() {
		string lRelationStatus = GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Reject);
		RequestRequestFriend(
			lRelationStatus,
			delegate (int pError, object pResult) {
				if (pError == 0) {
					GameManager.main.vUserData.RemoveFriend(aGameUserFriend.vUserID);
				}
			}
		);
	}

	public void Init(MatchingMgr pMatchingMgr, GameUserData.GameUserFriend pGameUserFriend) {
		aGameUserFriend = pGameUserFriend;
		aMatchingMgr = pMatchingMgr;

		GamePlatformProtocol.PLATFORM_TYPE lPlatform = GamePlatform.ConvertPlatformType(aGameUserFriend.vPlatform);
		DownloadProfileImage vDownloadProfileImage = vPortrait.gameObject.GetComponent<DownloadProfileImage>();
		vDownloadProfileImage.SetProfileData(aGameUserFriend.vPlatformID, lPlatform);

		vFlag.sprite = Spawner.sGetCountryIcon(aGameUserFriend.vLocale);

		// The nickname is wrapped in a rich-text color tag, then inserted as argument 0 of the
		// localized RequestFriendInfo format string.
		vNickname.text = string.Format(LocalizingTable.@get.GetLocalizingText("RequestFriendInfo"), string.Format("<color=#BC9880FF>{0}</color>", aGameUserFriend.vNickname));
	}

	private void RequestRequestFriend(string pRelationStatus, GameNetworkProtocol.OnResponseDelegate pOnResponseDelegate) {
		GameManager.main.vHttpNetwork.Request_RequestFriend(aGameUserFriend.vUserID, pRelationStatus, pOnResponseDelegate);

		// The popup is deactivated, not destroyed, so the object and its fields are still there
		// when the response callback runs later.
		this.gameObject.SetActive(false);
	}
}

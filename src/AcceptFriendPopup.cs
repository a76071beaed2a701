/*
 * Fills a friend-request popup with one friend's portrait, country flag and nickname. Awake only
 * logs which of the three inspector references are unassigned. Init stores the friend and the
 * owning friend list popup. It then gives the friend's platform ID and converted platform type to
 * the DownloadProfileImage on the portrait object, and sets the flag sprite from the friend's
 * locale.
 */
using UnityEngine;
using UnityEngine.UI;

public class AcceptFriendPopup : PopUpManagerObject
{	
	public GameUserData.GameUserFriend aGameUserFriend { get; private set; }
	public FriendListPopup aFriendListPopup { get; private set; }

	public RawImage vPortrait;
	public Image vFlag;
	public Text vNickname;

	void Awake()
	{
		if(vPortrait == null)
		{
            Logger.Log("vPortrait is empty - " + this);
		}
		
		if(vFlag == null)
		{
            Logger.Log("vFlag is empty - " + this);
		}
		
		if(vNickname == null)
		{
            Logger.Log("vNickname is empty - " + this);
		}
	}
	
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	public void Init(FriendListPopup pFriendListPopup, GameUserData.GameUserFriend pGameUserFriend)
	{
		aFriendListPopup = pFriendListPopup;
		aGameUserFriend = pGameUserFriend;

		// The friend's stored platform value is converted to the protocol's platform enum before
		// it reaches the image downloader.
		GamePlatformProtocol.PLATFORM_TYPE lPlatformType = GamePlatform.ConvertPlatformType(aGameUserFriend.vPlatform);
		DownloadProfileImage _profile = vPortrait.gameObject.GetComponent<DownloadProfileImage>();
		_profile.SetProfileData(aGameUserFriend.vPlatformID, lPlatformType, string.Empty);

		vFlag.sprite = Spawner.sGetCountryIcon(aGameUserFriend.vLocale);
		vNickname.text = aGameUserFriend.vNickname;
	}
}

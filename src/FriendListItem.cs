/*
 * Drives one row of the friend list. Init binds the friend record and the owning popup, loads the
 * portrait, and picks which panel to show from the relation status. Update polls the friend's
 * online flag and reruns UpdateOnlineUI only when it changes; that method sets the status text,
 * the colors and whether the follow button works. The accept, reject and erase handlers each send
 * a relation-status change over HTTP and, on success, update the local friend data and refresh the
 * popup's list. Any nonzero error code shows a warning box instead.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;

public class FriendListItem : MonoBehaviour
{
    public RawImage vPortrait;
    public Image vFlag;
    
    public Image vFacebookIcon;    
    public Image vButtonDeco;

    public Text vNickname;
    public Text vLoginDate;
    public Text vTextScore;
    public GameObject vPanelRequest;
    public GameObject vPanelFollowing;
    public GameObject vPanelErase;
    public RequestPlayPopup vRequestPlayPopup;

    public GameUserData.GameUserFriend aGameUserFriend { get; private set; }
    public FriendListPopup aFriendListPopup { get; private set; }

    public Color aEnableEffectedColor { get; private set; }
    public Color aEnableDecoColor { get; private set; }

    public Color aDisableEffectedColor { get; private set; }
    public Color aDisableDecoColor { get; private set; }

    public bool aConnected { get; private set; }

    /// <summary>
    /// Logs each unassigned reference but keeps going, then hides the request and following panels
    /// and fixes the enabled and disabled colors that UpdateOnlineUI uses.
    /// </summary>
    void Awake()
    {
        if (vPortrait == null)
        {
            Logger.LogError("vPortrait is empty - " + this);

        }
        if (vFlag == null)
        {
            Logger.LogError("vFlag is empty - " + this);

        }
        if (vFacebookIcon == null)
        {
            Logger.LogError("vFacebookIcon is empty - " + this);
        }
        if (vNickname == null)
        {
            Logger.LogError("vNickname is empty - " + this);

        }
        if (vLoginDate == null)
        {
            Logger.LogError("vLoginDate is empty - " + this);

        }
        if (vTextScore == null)
        {
            Logger.LogError("vTextScore is empty - " + this);

        }
        if (vPanelRequest == null)
        {
            Logger.LogError("vPanelRequest is empty - " + this);

        }
        if (vPanelFollowing == null)
        {
            Logger.LogError("vPanelFollowing is empty - " + this);

        }
        if (vPanelErase == null)
        {
            Logger.LogError("vPanelErase is empty - " + this);

        }

        if (vButtonDeco == null)
        {
            Logger.LogError("vButtonDeco is empty - " + this);
        }

        if (vRequestPlayPopup == null)
        {
            Logger.LogError("vRequestPlayPopup is empty - " + this);
        }

        vPanelFollowing.SetActive(false);
        vPanelRequest.SetActive(false);

        aEnableDecoColor = new Color32(0xff, 0xff, 0xff, 0xff);
        aEnableEffectedColor = new Color32(0x1f, 0x50, 0x76, 0xff);

        aDisableDecoColor = new Color32(0x1d, 0x1d, 0x1d, 0xff);
        aDisableEffectedColor = new Color32(0x3e, 0x29, 0x1a, 0xff);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // aGameUserFriend is set only by Init, so Init must run before the first Update after the
        // row becomes active.
        if (aConnected != aGameUserFriend.vOnline)
        {            
            aConnected = aGameUserFriend.vOnline;
            UpdateOnlineUI();
        }
    }

    /// <summary>
    /// Sends Following as the new status. On success the local record is marked Following, the list
    /// is refreshed, the popup is told about the new friend, the other user is notified over the
    /// socket, and the friend list is flagged for update.
    /// </summary>
    public void OnRequestAccept()
    {
        string lRelationStatus = GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Following);
        RequestRequestFriend(lRelationStatus,
            delegate (int pError, object pResult)
            {
                Dictionary<string, object> lRes = pResult as Dictionary<string, object>;

                if (pError == 0)
                {
                    aGameUserFriend.vRelationStatus = GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Following);
                    aFriendListPopup.RefreshFriendList();
                    aFriendListPopup.OnAceeptFriend(aGameUserFriend);

                    GameSocketNetwork.main.Request_AcceptFriend(aGameUserFriend.vUserID);

                    GameManager.main.vUserData.SetFriendListUpdate(true);
                }
                else
                {
                    string lMessage = string.Format("UNKNOWN ERROR : {0}", pError);

                    CommonPopup.MessageBox(lMessage, null, UIPopupState.OK, UIPopupImageList.WARNING);
                }
            }
        );
    }

    /// <summary>
    /// Sends Reject for a pending request. On success the friend is removed from local data and the
    /// list is redrawn, with no socket notice.
    /// </summary>
    public void OnRequestReject()
    {
        string lRelationStatus = GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Reject);
        RequestRequestFriend(lRelationStatus,
            delegate (int pError, object pResult)
            {
                if (pError == 0)
                {
                    GameManager.main.vUserData.RemoveFriend(aGameUserFriend.vUserID);
                    aFriendListPopup.RefreshFriendList();
                }
                else
                {
                    string lMessage = string.Format("UNKNOWN ERROR : {0}", pError);
                    CommonPopup.MessageBox(lMessage, null, UIPopupState.OK, UIPopupImageList.WARNING);
                }
            }
        );
    }

    /// <summary>
    /// Opens a fresh RequestPlayPopup from the assigned prefab and hands it this friend.
    /// </summary>
    public void OnRequestPlay()
    {
        Logger.Log("OnRequestPlay - " + this);
        RequestPlayPopup lPopup = ObjectUtil.InstantiateComponentObject<RequestPlayPopup>(vRequestPlayPopup);
        lPopup.RequestPlay(aGameUserFriend);
    }

    /// <summary>
    /// Uses the same Reject status as OnRequestReject, but for an existing friend; besides removing
    /// the friend and refreshing the list, it also sends the socket packet.
    /// </summary>
    public void OnRequestErase()
    {
        Logger.Log("OnRequestErase - " + this);
        string lRelationStatus = GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Reject);
        RequestRequestFriend(lRelationStatus,
            delegate (int pError, object pResult)
            {
                if (pError == 0)
                {
                    GameManager.main.vUserData.RemoveFriend(aGameUserFriend.vUserID);
                    aFriendListPopup.RefreshFriendList();
                    // 상대방에게 알려주기 위해 Packet을 보낸다.
                    GameSocketNetwork.main.Request_AcceptFriend(aGameUserFriend.vUserID);
                }
                else
                {
                    string lMessage = string.Format("UNKNOWN ERROR : {0}", pError);
                    CommonPopup.MessageBox(lMessage, null, UIPopupState.OK, UIPopupImageList.WARNING);
                }
            }
        );
    }

    /// <summary>
    /// Must be called before the row is used. The platform string is converted to a platform type
    /// so the portrait can be fetched by platform ID.
    /// </summary>
    public void Init(FriendListPopup pFriendListPopup, GameUserData.GameUserFriend pGameUserFriend)
    {
        aFriendListPopup = pFriendListPopup;
        aGameUserFriend = pGameUserFriend;

        // 플랫폼 변경, 플랫폼 ID로 사진 가져오기
        GamePlatformProtocol.PLATFORM_TYPE lPlatformType = GamePlatform.ConvertPlatformType(aGameUserFriend.vPlatform);

        DownloadProfileImage lDPI = vPortrait.gameObject.GetComponent<DownloadProfileImage>();
        lDPI.SetProfileData(aGameUserFriend.vPlatformID, lPlatformType, string.Empty);

        // 페이스북 친구인 경우만 아이콘을 활성화 한다.
        vFacebookIcon.gameObject.SetActive(pGameUserFriend.vPlatformFriend);

        vFlag.sprite = Spawner.sGetCountryIcon(aGameUserFriend.vLocale);
        vNickname.text = aGameUserFriend.vNickname;

        // A Following friend gets the following panel with a W/L/D score while the title's revive
        // state is Normal, and the erase panel otherwise. Any other status means a pending request
        // and shows only the request panel. Example: 5 wins, 2 losses and 1 draw show "W: 5 L: 2
        // D: 1".
        if (aGameUserFriend.vRelationStatus.Equals(GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Following)))
        {
            vPanelRequest.SetActive(false);

            if (aFriendListPopup.vFriendTitle.aReviveStat == FriendListTitle.EReviveStat.Normal)
            {
                vPanelFollowing.SetActive(true);
                vPanelErase.SetActive(false);

                vTextScore.text = string.Format("W: {0} L: {1} D: {2}",
                    aGameUserFriend.vWin, aGameUserFriend.vLose, aGameUserFriend.vDraw);
            }
            else
            {
                vPanelFollowing.SetActive(false);
                vPanelErase.SetActive(true);
            }
        }
        else
        {
            vPanelRequest.SetActive(true);
            vPanelFollowing.SetActive(false);
            vPanelErase.SetActive(false);
        }

        // Seeding aConnected here keeps Update from redrawing on the next frame unless the status
        // actually changes.
        aConnected = pGameUserFriend.vOnline;
        UpdateOnlineUI();
    }

    /// <summary>
    /// Chooses the text, colors and button state from aConnected alone, so the row matches whatever
    /// Init or Update last stored.
    /// </summary>
    public void UpdateOnlineUI()
    {
        if (aConnected)
        {
            vLoginDate.text = LocalizingTable.get.GetLocalizingText("Connected_Friend");
        }
        else
        {
            vLoginDate.text = LocalizingTable.get.GetLocalizingText("Offline_Friend");
        }

        // Deco color
        Color32 lDecoColor;
        if (aConnected)
        {
            lDecoColor = aEnableDecoColor;
        }
        else
        {
            lDecoColor = aDisableDecoColor;
        }
        vButtonDeco.color = lDecoColor;

        // Button
        Button lCacheButton = vPanelFollowing.GetComponentInChildren<Button>(true);

        // Disabling the Button component blocks clicks while the friend is offline without hiding
        // the button.
        lCacheButton.enabled = aConnected;

        // Button Effect
        Color32 lEffectColor;
        if (aConnected)
        {
            lEffectColor = aEnableEffectedColor;
        }
        else
        {
            lEffectColor = aDisableEffectedColor;
        }

        // Shadow and outline effect colors on the button and its children follow the same online
        // state.
        Shadow[] lShadows = lCacheButton.gameObject.GetComponentsInChildren<Shadow>();
        for (int i = 0; i < lShadows.Length; i++)
        {
            lShadows[i].effectColor = lEffectColor;
        }

        Outline[] lOutlines = lCacheButton.gameObject.GetComponentsInChildren<Outline>();
        for (int i = 0; i < lOutlines.Length; i++)
        {
            lOutlines[i].effectColor = lEffectColor;
        }
    }

    /// <summary>
    /// Stops the portrait download started in Init.
    /// </summary>
    public void Release()
    {
        DownloadProfileImage lDPI = vPortrait.gameObject.GetComponent<DownloadProfileImage>();
        lDPI.StopProfileData();
    }

    /// <summary>
    /// Every relation change goes through this HTTP request for the bound friend's user ID. The
    /// delegate receives an error code, which callers treat as success only when it is 0, and the
    /// result.
    /// </summary>
    private void RequestRequestFriend(string pRelationStatus, GameNetworkProtocol.OnResponseDelegate pOnResponseDelegate)
    {
        GameManager.main.vHttpNetwork.Request_RequestFriend(aGameUserFriend.vUserID, pRelationStatus, pOnResponseDelegate);
    }
}

/*
 * Adapts the Facebook SDK to IGamePlatformProtocol: login, logout, invites, feed share, app
 * requests, friend list and token refresh. Status is never stored; GetCurrentStatus reads the
 * SDK's initialized and logged-in flags on each call, and most requests check it first. Login runs
 * as a chain of asynchronous steps: OnLogin or RequestLoginWithReadPermissions, then
 * OnLoginComplete, OnGetUserInfoComplete and OnFriendListComplete. The caller's login delegate
 * hears of success only at the end of that chain, and any failing step reports false through the
 * same delegate. The profile fields and friends gathered along the way back the protocol
 * properties.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using System;

public class GameFaceBook : MonoBehaviour, IGamePlatformProtocol
{
    //
    // 상수

    // FaceBook상태를 나타내는 상수값
    public enum FaceBookStatus
    {
        /// <summary>
        /// None means the SDK is not initialized, Init means initialized but not logged in;
        /// GetCurrentStatus derives these from the SDK flags.
        /// </summary>
        None,
        Init,
        LoggedIn
    }

    /// <summary>
    /// These three strings go into every request sent by RequestAppRequest.
    /// </summary>
    private static readonly string cAppRequestMessage = "test message";
    private static readonly string cAppRequestData = "test data";
    private static readonly string cAppRequestTitle = "test title";

    // 유저 정보 조회 쿼리
    private static readonly string cUserInfoQuery =
        "/me?fields=id,short_name,locale";

    /// <summary>
    /// Graph query for the friend list; OnFriendListComplete expects a data list whose items carry
    /// id and name entries.
    /// </summary>
    private static readonly string cFriendlistQuery =
        "/me/friends?field=id,short_name,locale";

    // FaceBook 앱 URL
    public string vFaceBookAppURL = null;
    //FaceBook 게시물 내용
    public string vLinkName = System.String.Empty;

    public string vLinkCaption = System.String.Empty;

    public string vLinkDescription = System.String.Empty;

    /// <summary>
    /// Turned into a Uri by RequestFeedShare; Awake logs an error when it is null.
    /// </summary>
    public string vLinkURL = null;

    //FaceBook 게시물 이미지
    public string vLinkPrevImageURL = null;
    public GameManager vManager;

    /// <summary>
    /// Stored by OnLogin and called by every step of the login chain, including the friend list
    /// request, on failure or on final success.
    /// </summary>
    public GamePlatformProtocol.OnResponseDelegate OnResponsePlatformLoginDelegate = null;

    /// <summary>
    /// Stored by OnInvite and answered either at once when the SDK is uninitialized or later by
    /// OnAppInviteComplete.
    /// </summary>
    public GamePlatformProtocol.OnResponseDelegate OnResponsePlatformInviteDelegate = null;

    /// <summary>
    /// Stored by OnLogout, which must run first because RequestLogout calls it with no null check.
    /// </summary>
    public GamePlatformProtocol.OnResponseDelegate OnResponsePlatformLogOutDelegate = null;

    public PPFFaceBook vPPFFaceBook = new PPFFaceBook();

    //FaceBook 내 친구정보
    private Dictionary<string, string> mFriends = new Dictionary<string, string>();

    //
    // delegate 정의
    public FacebookDelegate<ILoginResult> OnLoginCallback
    {
        get;
        set;
    }

    /// <summary>
    /// OnFeedShareComplete calls this with no null check, so it has to be assigned before
    /// RequestFeedShare is used.
    /// </summary>
    public FacebookDelegate<IShareResult> OnFeedShareCallback
    {
        get;
        set;
    }

    public FacebookDelegate<IAppInviteResult> OnAppInviteCallback
    {
        get;
        set;
    }

    /// <summary>
    /// OnRefreshAccessTokenComplete forwards the SDK result here unchecked, so set it before
    /// RequestRefreshAccessToken.
    /// </summary>
    public FacebookDelegate<IAccessTokenRefreshResult> OnAccessTokenRefreshCallback
    {
        get;
        set;
    }

    public FacebookDelegate<IGraphResult> OnScreenShotCallback
    {
        get;
        set;
    }

    /// <summary>
    /// Filled by OnGetUserInfoComplete; null until a profile fetch succeeds.
    /// </summary>
    public string aFaceBookID
    {
        get;
        private set;
    }

    public string aFaceBookName
    {
        get;
        private set;
    }

    /// <summary>
    /// FaceBook Locale
    /// ko_KR이런식으로 표현값이 넘어옴
    /// </summary>
    public string aFaceBookLocale
    {
        // Filled from the locale field of the profile query in OnGetUserInfoComplete.
        get;
        private set;
    }

    //
    // IGamePlatformProtocol interface
    public GamePlatformProtocol.PLATFORM_TYPE aPlatformType
    {
        get
        {
            return GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK;
        }
    }

    public string aProvider
    {
        get
        {
            return "FB";
        }
    }

    public string aLoginId
    {
        get
        {
            return this.aFaceBookID;
        }
    }

    public string aNickname
    {
        get
        {
            return this.aFaceBookName;
        }
    }

    /// <summary>
    /// Builds a new list of friend ids on each read; the names kept in mFriends are not included.
    /// </summary>
    public List<string> aFriends
    {
        get
        {
            List<string> vFriendsList = new List<string>();
            foreach(string vFriendKey in mFriends.Keys)
            {
                vFriendsList.Add(vFriendKey);
            }
            
            return vFriendsList;
        }
    }

    public string GetProfileImageURL(string pUserId, string pProfileUrl)
    {
        // _GetProfileImageURL runs twice, once for the log line and once for the return value; the
        // URL depends only on pUserId.
        Logger.Log("GetProfileImageURL - " + this._GetProfileImageURL(pUserId));
        return this._GetProfileImageURL(pUserId);
    }

    public string aLocale
    {
        get
        {
            // Keeps the part after the underscore, so ko_KR gives KR; it depends on
            // aFaceBookLocale having been filled by a profile fetch.
            return this.aFaceBookLocale.Split('_')[1];
        }
    }

    public string aAccessToken
    {
        get
        {
            // Returns the SDK's current token only while logged in, and null otherwise.
            if (this.GetCurrentStatus() == FaceBookStatus.LoggedIn)
            {
                return AccessToken.CurrentAccessToken.TokenString;
            }
            else
            {
                return null;
            }
        }
    }

    public string aAccessTokenSecret
    {
        get
        {
            // Empty while logged in and null otherwise, so callers can tell the two states apart.
            if (this.GetCurrentStatus() == FaceBookStatus.LoggedIn)
            {
                return string.Empty;
            }
            else
            {
                return null;
            }
        }
    }

    //
    // event
    /// <summary>
    /// 페이스북 로그인 시도
    /// </summary>
    public void OnLogin(GamePlatformProtocol.OnResponseDelegate pOnResponsePlatformDelegate)
    {
        // Saved before branching because every asynchronous step below reports through this field.
        OnResponsePlatformLoginDelegate = pOnResponsePlatformDelegate;
        
        //이미 로그인 되어 있으면 프로필을 받아오고, 아니면 로그인 다이얼로그를 띄운다
        if(this.GetCurrentStatus() == FaceBookStatus.LoggedIn)
        {
            // Already logged in: the dialog is skipped and the profile fetch starts directly,
            // which then continues into the friend list.
            FB.API(cUserInfoQuery, HttpMethod.GET, OnGetUserInfoComplete);
        }
        else if(this.GetCurrentStatus() == FaceBookStatus.Init)
        {
            RequestLoginWithReadPermissions();
        }
        else
        {
            Logger.Log(this + " OnLoginComplete | 현재는 로그인 할 수 없습니다.");
            OnResponsePlatformLoginDelegate(new GamePlatformProtocol.ResponseData(false, null));
        }
    }

    public void OnInvite(GamePlatformProtocol.OnResponseDelegate pOnResponsePlatformDelegate)
    {
        OnResponsePlatformInviteDelegate = pOnResponsePlatformDelegate;

        // Invites are allowed in both Init and LoggedIn states.
        if (this.GetCurrentStatus() != FaceBookStatus.None)
        {
            this.RequestAppInvite();
        }
        else
        {
            Logger.Log(this + " OnInviteComplete | 현재는 친구초대 할 수 없습니다.");
            OnResponsePlatformInviteDelegate(new GamePlatformProtocol.ResponseData(false, null));
        }
    }

    public void OnLogout(GamePlatformProtocol.OnResponseDelegate pOnResponsePlatformDelegate)
    {
        OnResponsePlatformLogOutDelegate = pOnResponsePlatformDelegate;
        this.RequestLogout();
    }

    //
    // 유니티 라이프 사이클
    private void Awake()
    {
        if (vManager == null)
        {
            Logger.LogError("vmanager is empty - " + this);
        }

        if (vLinkURL == null)
        {
            Logger.LogError("vLingURL is empty - " + this);
        }

        if (vFaceBookAppURL == null)
        {
            Logger.LogError("vFaceBookAppURL is empty - " + this);
        }

        // If the SDK already reports itself initialized, Init is skipped and only ActivateApp
        // runs; otherwise OnInitComplete calls ActivateApp once init finishes.
        if (GetCurrentStatus() == FaceBookStatus.None)
        {
            // OnHideUnity is registered as the hide callback that pauses and resumes game time.
            FB.Init(this.OnInitComplete, this.OnHideUnity, null);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    // 서버 통신 함수
    /// <summary>
    /// 페이스북으로 유저가 로그인 할수 있게끔 서버에 요청
    /// </summary>
    public void RequestLoginWithReadPermissions()
    {
        //FB Init에 성공시
        if (this.GetCurrentStatus() == FaceBookStatus.Init)
        {
            //사용자 계정
            List<string> vPermissionsList = new List<string>() {
                "public_profile",
                "email",
                "user_friends"
            };

            // The SDK answers in OnLoginComplete, which continues the chain.
            FB.LogInWithReadPermissions(vPermissionsList, OnLoginComplete);
        }
        else
        {
            Logger.Log(this + " RequestLoginWithReadPermissions | " + GetCurrentStatus() + " | 현재는 로그인할 수 없습니다.");
            // Also reached when already logged in, because only the Init state may open the login
            // dialog.
            OnResponsePlatformLoginDelegate(new GamePlatformProtocol.ResponseData(false, null));
        }
    }

    /// <summary>
    /// 로그아웃시 Faceboo에 요청
    /// 하나의 계정에 여러개의 브라우저가 접속해있어도 Logout함수를 호출하면 로그아웃(프로그램을 종료한다고 해서 로그아웃 되지는 않는다)
    /// </summary>
    public void RequestLogout()
    {
        if (this.GetCurrentStatus() != FaceBookStatus.None)
        {
            FB.LogOut();
            // Success is reported right after FB.LogOut, without waiting for any result from the
            // SDK.
            OnResponsePlatformLogOutDelegate(new GamePlatformProtocol.ResponseData(true, null));
        }
        else
        {
            Logger.Log(this + " RequestLogout | " + GetCurrentStatus() + " | 현재는 로그아웃할 수 없습니다.");
            OnResponsePlatformLogOutDelegate(new GamePlatformProtocol.ResponseData(false, null));
        }
    }

    /// <summary>
    /// 타임라인에 공유요청
    /// </summary>
    /// <param name="pOfferwallMgr"></param>
    public void RequestFeedShare(OfferWallPopup pOfferwallMgr)
    {
        if(GetCurrentStatus() == FaceBookStatus.LoggedIn)
        {
            // The share outcome goes through OnFeedShareComplete to OnFeedShareCallback.
            FB.FeedShare(null, new Uri(vLinkURL), vLinkName, vLinkCaption, vLinkDescription, new Uri(vLinkPrevImageURL), string.Empty, OnFeedShareComplete);
        }
        else
        {
            // Only this not-logged-in branch touches pOfferwallMgr.
            pOfferwallMgr.SetFacebookClickStatus(false);
            Logger.Log(this + " RequestFeedShare | " + GetCurrentStatus() + " | 현재는 피드를 쉐어할 수 없습니다.");
        }
    }

    /// <summary>
    /// 게임에 친구 초대 요청
    /// </summary>
    public void RequestAppInvite()
    {
        // No status check here; OnInvite does that check before calling, but a direct call skips
        // it.
        FB.Mobile.AppInvite(new Uri(vFaceBookAppURL), new Uri(vLinkPrevImageURL), OnAppInviteComplete);
    }

    /// <summary>
    /// 게임에 친구를 요청
    /// </summary>
    public void RequestAppRequest(List<string> pFriendsID)
    {
        if (GetCurrentStatus() == FaceBookStatus.LoggedIn)
        {
            // pFriendsID is the recipient list; the outcome is only logged by
            // OnAppRequestComplete.
            FB.AppRequest(cAppRequestMessage, OGActionType.NONE, null, pFriendsID, cAppRequestData, cAppRequestTitle, OnAppRequestComplete);
        }
        else
        {
            Logger.Log(this + " RequestAppRequest | " + GetCurrentStatus() + " | 현재는 게임요청을 할 수 없습니다.");
        }
    }

    /// <summary>
    /// 친구 목록을 요청
    /// </summary>
    public void RequestFriendList()
    {
        if (GetCurrentStatus() == FaceBookStatus.LoggedIn)
        {
            FB.API(cFriendlistQuery, HttpMethod.GET, OnFriendListComplete);
        }
        else
        {
            Logger.Log(this + " RequestFriendList | " + GetCurrentStatus() + " | 현재는 친구목록을 조회 할 수 없습니다.");
            // A failure here ends the login chain, so it is reported through the login delegate.
            OnResponsePlatformLoginDelegate(new GamePlatformProtocol.ResponseData(false, null));
        }
    }

    /// <summary>
    /// 엑세스 토큰을 갱신
    /// </summary>
    public void RequestRefreshAccessToken()
    {
        //로그 아웃된 페이스북 계정일 경우에는 굳이 토큰 업데이트를 시도할 필요가 없다
        if(this.GetCurrentStatus() != FaceBookStatus.None)
        {
            // The result reaches the caller only through OnAccessTokenRefreshCallback.
            FB.Mobile.RefreshCurrentAccessToken(OnRefreshAccessTokenComplete);
        }
    }

    public override string ToString()
    {
        // Used as the prefix in this class's log messages.
        return "facebook";
    }

    /// <summary>
    /// This function gets called when a FeedShare call returns
    /// </summary>
    /// <param name="pResult"></param>
    private void OnFeedShareComplete(IShareResult pResult)
    {
        OnFeedShareCallback(pResult);
    }

    //
    // 콜백 함수
    /// <summary>
    /// 페이스북 로그인 시도 후 호출되는 콜백 함수
    /// </summary>
    private void OnLoginComplete(ILoginResult pResult)
    {
        //로그인 창 누르고 로그인 성공시
        if (pResult.Cancelled == false
            && pResult.Error == null)
        {
            //로그인 성공 후 페이스북 계정을 가져옴
            FB.API(cUserInfoQuery, HttpMethod.GET, OnGetUserInfoComplete);
        }
        else
        {
            Logger.Log(this + " OnLoginComplete | 현재는 로그인 할 수 없습니다.");
            OnResponsePlatformLoginDelegate(new GamePlatformProtocol.ResponseData(false, null));
        }
    }

    private void OnFriendListComplete(IGraphResult pResult)
    {
        if(pResult.Cancelled == false
            && pResult.Error == null)
        {
            // The friend list arrives as a list of dictionaries under the data key.
            var vDataList = pResult.ResultDictionary["data"] as List<object>;

            for(int vCountA = 0; vCountA < vDataList.Count;vCountA ++)
            {
                var vDataItemDict = vDataList[vCountA] as Dictionary<string, object>;
                Logger.Log("list : " + vDataItemDict["name"].ToString() + " : " + vDataItemDict["id"].ToString());

                // Entries are skipped by id, and mFriends is only ever added to, so friends from
                // earlier logins stay and repeats are not duplicated.
                if (mFriends.ContainsKey(vDataItemDict["id"].ToString()))
                    continue;

                mFriends.Add(vDataItemDict["id"].ToString(), vDataItemDict["name"].ToString());
            }
            // The only point where the login delegate receives success.
            OnResponsePlatformLoginDelegate(new GamePlatformProtocol.ResponseData(true, null));
        }
        else
        {
            OnResponsePlatformLoginDelegate(new GamePlatformProtocol.ResponseData(false, null));
            Logger.Log(this + " OnFriendListComplete | " + "친구목록 조회가 취소되었습니다.");
        }
    }

    private void OnAppRequestComplete(IAppRequestResult pResult)
    {
        // Success needs no handling; only a cancel or an error is logged.
        if (pResult.Cancelled == false
            && pResult.Error == null)
        {
        }
        else
        {
            Logger.Log(this + " OnAppRequestComplete | " + "게임요청이 취소되었습니다.");
        }
    }

    private void OnGetUserInfoComplete(IGraphResult pResult)
    {
        //둘다 아닐때 = 성공!
        if (pResult.Cancelled == false
            && pResult.Error == null)
        {
            // These keys match the fields requested by cUserInfoQuery.
            aFaceBookID = pResult.ResultDictionary["id"].ToString();
            aFaceBookName = pResult.ResultDictionary["short_name"].ToString();
            aFaceBookLocale = pResult.ResultDictionary["locale"].ToString();
            Logger.Log("FaceBook Nickname - " + aFaceBookName + " - " + this);

            // The login delegate is not called here; the friend list request finishes the chain.
            this.RequestFriendList();
        }
        else
        {
            Logger.Log(this + " OnGetUserInfoComplete | " + "현재는 유저정보를 가져올수 없습니다.");
            OnResponsePlatformLoginDelegate(new GamePlatformProtocol.ResponseData(false, null));
        }
    }

    private void OnRefreshAccessTokenComplete(IAccessTokenRefreshResult pResult)
    {
        OnAccessTokenRefreshCallback(pResult);
    }

    private void OnAppInviteComplete(IAppInviteResult pResult)
    {
        bool vSuccess = true;

        if (pResult.Cancelled == false
            && pResult.Error == null)
        {
            vSuccess = true;
        }
        else
        {
            vSuccess = false;
            Logger.Log(this + " OnGetUserInfoComplete | " + "현재는 유저정보를 가져올수 없습니다.");
        }

        OnResponsePlatformInviteDelegate(new GamePlatformProtocol.ResponseData(
                                       vSuccess, null));
    }

    private void OnInitComplete()
    {
        // After FB.Init, ActivateApp runs only when the SDK ended up initialized, logged in or
        // not.
        if (this.GetCurrentStatus() == FaceBookStatus.Init ||
            this.GetCurrentStatus() == FaceBookStatus.LoggedIn)
        {
            Logger.Log("FaceBook SDK 초기화");
            FB.ActivateApp();
        }
        else
        {
            Logger.Log("FaceBook SDK 초기화를 실패했습니다.");
        }
    }

    private void OnHideUnity(bool pIsGameShown)
    {
        if (!pIsGameShown)
        {
            // Stops game time while the SDK hides the game and sets it to 1 when the game is shown
            // again.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
        Logger.Log(this + " - OnHideUnity | isGameShown | " + pIsGameShown);
    }

    //
    // helper
    /// <summary>
    /// 페이스북 프로필 URL 가져옴
    /// </summary>
    /// <param name="pFaceBookID"></param>
    /// <returns></returns>
    private string _GetProfileImageURL(string pFaceBookID)
    {
        //각각의 유저의 프로필 URL 값 불러옴
        return string.Format("http://graph.facebook.com/{0}/picture?type=square", pFaceBookID);
    }

    public FaceBookStatus GetCurrentStatus()
    {
        // Read fresh from the SDK on each call, so the status follows login and logout without any
        // local bookkeeping.
        if(FB.IsInitialized == true)
        {
            if(FB.IsLoggedIn == true)
            {
                return FaceBookStatus.LoggedIn;
            }
            else
            {
                return FaceBookStatus.Init;
            }
        }
        else
        {
            return FaceBookStatus.None;
        }
    }
}

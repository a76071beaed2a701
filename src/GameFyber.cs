/*
 * Wraps the Fyber ad SDK for three ad formats (offer wall, rewarded video and a bottom banner),
 * plus the virtual-currency check that pays out offer-wall earnings. Callers run Init and Connect.
 * After that, each Request method starts a coroutine that re-sends its request every few seconds
 * while a requesting flag stays true. SDK callbacks subscribed in OnEnable store the returned Ad,
 * mark its state Ready and clear the flag, which ends that loop. Show methods start the stored ad
 * and drop it. OnAdFinished and OnCurrencyResponse then ask the game server for the reward and
 * report through the finished delegates. Requesting flags, stored ads, try counters and the
 * last-click type are shared by all these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FyberPlugin;
using UnityEngine;

public class GameFyber : MonoBehaviour
{
    public enum OfferWallState
    {
        NoConnection,
        Ready,
        IsNotReady,
    }

    public enum RewardedVideoState
    {
        NoConnection,
        Ready,
        IsNotReady,
    }

    public enum RewardedVideoType
    {
        None,
        FreeCharge,
        OneMore,
        TreasureBox,
        FreebieBox
    }

    public enum BannerState
    {
        NoConnection,
        Ready,
        IsNotReady,
    }

    public enum LatestClickType
    {
        None,
        Video,
        OfferWall,
    }

    /// <summary>
    /// Equals the number of RewardedVideoType members, None included.
    /// </summary>
    private const int cRewardedVideoTypeCount = 5;
    /// <summary>
    /// Seconds each request coroutine waits between re-sends: _RequestOfferWall,
    /// _RequestRewardedVideo and _RequestBanner each use one of these three delays.
    /// </summary>
    private const float cOfferWallRetryDelay = 6f;
    private const float cRewardedVideoRetryDelay = 15f;
    private const float cBannerRetryDelay = 6f;

    public GameManager vManager;
    public float vAdRequestStartDelay = 15f;
    public float vOfferWallRequestDelay = 10;
    /// <summary>
    /// Records which ad the player last started. The currency callbacks treat a zero or failed
    /// answer as an offer-wall outcome only while this is OfferWall, and ResetTryCount puts it back
    /// to None.
    /// </summary>
    public GameFyber.LatestClickType aIsCheckLatestClick;

    private bool mIsInited;
    /// <summary>
    /// Counts currency re-requests in CheckVirtualCurrencyRequest; once it reaches 2, that loop
    /// gives up.
    /// </summary>
    private int mTryCount;
    /// <summary>
    /// Counts rewarded-video requests sent since the last fill. _RequestRewardedVideo refuses to
    /// send once it is 2, and a filled video in OnAdAvailable sets it back to 0.
    /// </summary>
    private int mTryCountRewardedVideo = 0;

    //.... 오퍼월 관련
    public Ad mOfferWallAd;

    //.... 리워디드비디오 관련
    public Ad mRewardedVideoAd;

    //.... 베너 관련
    public BannerAd mBannerAd = null;

    // 비디오 read 보는 시간 체크시 필요
    DateTime mVideoWatchStartTime;
    /// <summary>
    /// ShowRewardedVideo sets both to now. OnApplicationFocus then moves the start when the app
    /// loses focus and the end when focus returns, and OnAdFinished uses their difference for its
    /// 15-second rule.
    /// </summary>
    DateTime mVideoWatchEndTime;

    /// <summary>
    /// Stamped by Connect and read by aIsFyberInit.
    /// </summary>
    private System.DateTime mFyberStartTime;

    /// <summary>
    /// True while the CheckVirtualCurrencyRequest retry loop runs; ResetTryCount clears it, which
    /// makes the loop exit on its next pass.
    /// </summary>
    public bool aIsVirtualCurrencyRequest
    {
        get;
        private set;
    }

    public bool aIsFyberInit
    {
        get
        {
            // Counts the SDK as ready 10 seconds after Connect. Before Connect the field holds
            // DateTime.MinValue, so the span is already huge and this returns true.
            TimeSpan iDuration = DateTime.Now - mFyberStartTime;
            if (10 <= iDuration.TotalSeconds)
                return true;
            return false;
        }
    }
    #region 오퍼월 관련

    //.... 현재 오퍼월 상태
    public GameFyber.OfferWallState aOfferWallState
    {
        get;
        private set;
    }

    //.... 현재 오퍼월 보상
    public int aOfferWallRewardGold
    {
        get;
        private set;
    }

    //.... 오퍼월을 가져온 날짜
    public System.DateTime aLastOfferWallDay
    {
        get;
        private set;
    }

    //.... 오퍼월을 요청중인지
    public bool aIsOfferWallRequesting
    {
        get;
        private set;
    }

    /// <summary>
    /// Called with true after the server grants the offer-wall reward. It is called with false when
    /// the wall closes without OK status, or when a currency answer for an offer-wall click carries
    /// no diamonds.
    /// </summary>
    public delegate void OnOfferWallFinishedDelegate(bool pIsFinidhed);

    /// <summary>
    /// 오피월이 사용 완료 되었으면 호출 되는 Delegate
    /// </summary>
    public OnOfferWallFinishedDelegate aOnOfferWallFinishedDelegate
    {
        get;
        set;
    }
    #endregion

    #region 무료충전(리워디드비디오) 관련

    //.... 현재 리워디드비디오 상태
    public GameFyber.RewardedVideoState aRewardedVideoState
    {
        get;
        private set;
    }

    //.... 현재 리워디드비디오 보상
    public int aRewardedVideoRewardGold
    {
        get;
        private set;
    }

    //.... 현재 리워디드비디오 보상 타입
    public RewardedVideoType aActiveRewardedVideoType
    {
        get;
        private set;
    }

    //.. 리워디드비디오 요청중인지
    public bool aIsRewardedVideoRequesting
    {
        get;
        private set;
    }
    //... 보상 완료시 부르는 델리게이트
    public delegate void OnRewardedVideoFinishedDelegate(bool pIsFinidhed);

    /// <summary>
    /// Called with true once a video qualifies: after the server reply for FreeCharge and OneMore,
    /// and at once for TreasureBox and FreebieBox. It is called with false when the video did not
    /// qualify.
    /// </summary>
    public OnRewardedVideoFinishedDelegate aOnRewardedVideoFinishedDelegate
    {
        get;
        set;
    }
    #endregion

    #region 베너 관련
    //.... 베너 상태
    public GameFyber.BannerState aBannerState
    {
        get;
        private set;
    }

    //.. 베너 요청중인지
    public bool aIsBannerRequesting
    {
        get;
        private set;
    }
    #endregion

    void Awake()
    {
        if ( vManager == null )
        {
            Logger.LogError("vManager is empty - " + this);
        }
    }

    #region 이벤트 관련

    void OnEnable()
    {
        // ..Ad is #ready
        FyberCallback.AdAvailable += OnAdAvailable;

        // .. Ad is not available
        FyberCallback.AdNotAvailable += OnAdNotAvailable;

        // .. Ad request has failed
        FyberCallback.RequestFail += OnRequestFail;

        // Ad is #started
        FyberCallback.AdStarted += OnAdStarted;

        // .. Ad finished with some result
        FyberCallback.AdFinished += OnAdFinished;

        // .. Currency response
        FyberCallback.VirtualCurrencySuccess += OnCurrencyResponse;

        // .. Currency error received
        FyberCallback.VirtualCurrencyError += OnCurrencyErrorResponse;

        // The banner callbacks below only log; banner readiness comes through OnAdAvailable
        // instead.
        FyberCallback.BannerAdClicked += OnBannerAdClicked;
        FyberCallback.BannerAdError += OnBannerAdError;
        FyberCallback.BannerAdLeftApplication += OnBannerAdLeftApplication;
        FyberCallback.BannerAdLoaded += OnBannerAdLoaded;
        Logger.LogWarning("Fyber OnEnable!!");
    }

    void OnDisable()
    {
        FyberCallback.AdAvailable -= OnAdAvailable;
        FyberCallback.AdNotAvailable -= OnAdNotAvailable;
        FyberCallback.RequestFail -= OnRequestFail;
        FyberCallback.AdStarted -= OnAdStarted;
        FyberCallback.AdFinished -= OnAdFinished;
        FyberCallback.VirtualCurrencySuccess -= OnCurrencyResponse;
        FyberCallback.VirtualCurrencyError -= OnCurrencyErrorResponse;
        FyberCallback.BannerAdClicked -= OnBannerAdClicked;
        FyberCallback.BannerAdError -= OnBannerAdError;
        FyberCallback.BannerAdLeftApplication -= OnBannerAdLeftApplication;
        FyberCallback.BannerAdLoaded -= OnBannerAdLoaded;
        // Clearing the requesting flags lets the guards in the Request methods accept a new
        // request after the component is enabled again.
        this.aIsOfferWallRequesting = false;
        this.aIsRewardedVideoRequesting = false;
        this.aIsBannerRequesting = false;
        Logger.LogWarning("Fyber OnDisable!!");
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // Losing focus stamps the watch start and regaining focus stamps the end, so the span
        // covers the time spent away from the game.
        if(focusStatus)
        {
            mVideoWatchEndTime = DateTime.Now;
        }
        else
        {
            mVideoWatchStartTime = DateTime.Now;
        }
    }

    #endregion
    #region 초기화
    public void Init()
    {
        // Runs once: later calls return at once and do not reset states that callbacks have since
        // changed.
        if (mIsInited == true)
            return;

        mIsInited = true;

        //.. 오퍼월 초기화
        this.aOfferWallState = OfferWallState.NoConnection;
        this.aOfferWallRewardGold = 0;
        this.aIsOfferWallRequesting = false;

        //..리워디드비디오 초기화
        this.aRewardedVideoState = RewardedVideoState.NoConnection;
        this.aRewardedVideoRewardGold = 0;
        this.aIsRewardedVideoRequesting = false;

        //..베너 초기화
        this.aBannerState = BannerState.NoConnection;
        this.aIsBannerRequesting = false;

        // Clears any leftover currency retry state and last-click marker before the first ad is
        // shown.
        ResetTryCount();
        //..확인 했는지 리셋
        this.SetActiveRewardedVideoType(GameFyber.RewardedVideoType.None);
    }

    /// <summary>
    /// Asks the SDK for the jewel currency delta without the SDK's own reward notice; the answer
    /// arrives in OnCurrencyResponse or OnCurrencyErrorResponse.
    /// </summary>
    public void VirtualCurrencyRequest()
    {
        FyberPlugin.VirtualCurrencyRequester.Create()
            .NotifyUserOnReward(false)
            .ForCurrencyId("jewel")
            .Request();
    }

    public void Connect()
    {
        // The Android credentials from GameConfig are used for every platform here.
        string appId = GameConfig.get.aFyberAppIdAndroid;
        string apiKey = GameConfig.get.aFyberSecurityTokenAndroid;

        Fyber.With(appId).WithSecurityToken(apiKey).Start();

        // Starts the 10-second grace period that aIsFyberInit and CheckConnected wait out.
        mFyberStartTime = System.DateTime.Now;

        Logger.LogWarning("Start() VirtualCurrencyRequester.Create().Request()");
    }

    /// <summary>
    /// Returns true only when the HTTP network is up, this object is active in the hierarchy and 10
    /// seconds have passed since Connect.
    /// </summary>
    public bool CheckConnected()
    {
        if (GameManager.main.vHttpNetwork.aIsConnected == false)
            return false;

        if (this.gameObject.activeInHierarchy == false)
            return false;

        if (this.aIsFyberInit == false)
            return false;

        return true;
    }

    /// <summary>
    /// Re-asks for the currency delta every 10 seconds while aIsVirtualCurrencyRequest stays true.
    /// With mTryCount at 0, requests go out at 0 s and 10 s. On the third pass the count is 2, so
    /// it clears the popup's loading state, resets and stops. A paid response calls ResetTryCount,
    /// which ends the loop sooner.
    /// </summary>
    IEnumerator CheckVirtualCurrencyRequest()
    {
        while (true)
        {
            if (aIsVirtualCurrencyRequest == false)
                yield break;


            if (mTryCount >= 2 && aIsVirtualCurrencyRequest)
            {
                Logger.LogWarning("CheckVirtualCurrencyRequest max try count!");

                _DisableLoading();
                ResetTryCount();
                yield break;
            }


            Logger.LogWarning("CheckVirtualCurrencyRequest() VirtualCurrencyRequester.Create().Request()");

            VirtualCurrencyRequester.Create()
                .NotifyUserOnReward(false)
                .ForCurrencyId("jewel")
                .Request();

            mTryCount++;

            yield return new WaitForSeconds(10);
        }
    }

    #endregion

    /// <summary>
    /// Tells any OfferWallPopup in the scene that the reward failed; with no popup it does nothing.
    /// </summary>
    private void _DisableLoading()
    {
        var iOfferWallPopup = GameObject.FindObjectOfType<OfferWallPopup>();
        if (iOfferWallPopup != null)
            iOfferWallPopup.ReqFyberRewardFail();
    }

    #region 오퍼월 관련
    public void RequestOfferWall()
    {
        if (GameManager.main.vHttpNetwork.aIsConnected == false)
        {
            return;
        }

        if (this.gameObject.activeInHierarchy == false)
        {
            return;
        }

        if (this.aIsOfferWallRequesting)
        {
            return;
        }

        // A Ready state blocks new requests. Only OnAdStarted moves it to IsNotReady, so another
        // wall is fetched only after one has started.
        if (this.aOfferWallState == OfferWallState.Ready)
        {
            return;
        }

        StartCoroutine(this._RequestOfferWall());
    }
    public void ShowOfferWall()
    {
        if (GameManager.main.vHttpNetwork.aIsConnected == false)
        {
            return;
        }

        if (this.gameObject.activeInHierarchy == false)
        {
            return;
        }

        if (this.aIsOfferWallRequesting)
        {
            return;
        }

        // With no stored wall it only queues a request; the caller must show again once
        // OnAdAvailable has stored one.
        if (this.mOfferWallAd == null)
        {
            // not ready
            RequestOfferWall();
            return;
        }

        // Marks the click so later currency callbacks count an empty or failed answer as this
        // wall's outcome. The ad is dropped after Start so the same instance cannot be started
        // twice.
        aIsCheckLatestClick = LatestClickType.OfferWall;
        this.mOfferWallAd.Start();
        this.mOfferWallAd = null;
    }

    public void ResetOfferWall()
    {
        this.aOfferWallRewardGold = 0;
    }
    #endregion

    #region 무료충전(리워디드 비디오) 관련
    public void RequestRewardedVideo()
    {
        Logger.LogWarning("RequestRewardedVideo()");

        if (GameManager.main.vHttpNetwork.aIsConnected == false)
        {
            return;
        }

        if (this.gameObject.activeInHierarchy == false)
        {
            Logger.LogWarning("if (!gameObject.activeInHierarchy)");
            return;
        }

        if (this.aIsRewardedVideoRequesting)
        {
            Logger.LogWarning("if (aIsRewardedVideoRequesting)");
            return;
        }

        if (this.aRewardedVideoState == RewardedVideoState.Ready)
        {
            Logger.LogWarning("if (aRewardedVideoState == RewardedVideoState.Ready)");
            return;
        }

        // Starts the request loop only when no video is held; _RequestRewardedVideo may still
        // decline because of its try count.
        if (this.mRewardedVideoAd == null && !this.aIsRewardedVideoRequesting)
        {
            StartCoroutine(_RequestRewardedVideo());
        }
    }

    public void ShowRewardedVideo(RewardedVideoType pRewardedVideoType)
    {
        Logger.LogWarning("ShowRewardedVideo() pRewardedVideoType=" + pRewardedVideoType);

        if (GameManager.main.vHttpNetwork.aIsConnected == false)
        {
            return;
        }

        if (this.gameObject.activeInHierarchy == false)
        {
            return;
        }

        if (this.aIsRewardedVideoRequesting)
            return;

        // Without a stored video this only clears the popup's loading state and does not request a
        // new one.
        if (this.mRewardedVideoAd == null)
        {
            // not ready
            Logger.LogError("mRewardedVideoAd is NULL!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            _DisableLoading();
        }
        else
        {
            aIsCheckLatestClick = LatestClickType.Video;
            // The type chosen here decides which reward path OnAdFinished takes.
            this.SetActiveRewardedVideoType(pRewardedVideoType);
            // Both stamps start equal, so if focus never changes the measured span is zero and
            // only a CLOSE_FINISHED message counts as finished.
            mVideoWatchStartTime = System.DateTime.Now;
            mVideoWatchEndTime = System.DateTime.Now;

            mRewardedVideoAd.Start();
            mRewardedVideoAd = null;

        }
    }

    public void ResetRewardedVideo()
    {
        this.aRewardedVideoRewardGold = 0;
    }

    public void SetActiveRewardedVideoType(RewardedVideoType pRewardedVideoType)
    {
        this.aActiveRewardedVideoType = pRewardedVideoType;
    }


    /// <summary>
    /// Stops the currency retry loop, forgets the last click and zeroes its counter. It runs after
    /// each granted reward and when the retries give up, and it leaves mTryCountRewardedVideo
    /// untouched.
    /// </summary>
    public void ResetTryCount()
    {
        aIsVirtualCurrencyRequest = false;
        aIsCheckLatestClick = LatestClickType.None;
        mTryCount = 0;
    }
    #endregion
    #region 베너 관련
    public void HideBanner()
    {
        if ( mBannerAd != null )
            mBannerAd.Hide();
    }

    /// <summary>
    /// Clearing the reference means RequestBanner no longer just reshows this banner.
    /// </summary>
    public void DestroyBanner()
    {
        if ( mBannerAd != null )
        {
            mBannerAd.Destroy();
            mBannerAd = null;
        }
    }

    public void RequestBanner()
    {
        //.. 튜토리얼에서는 배너는 숨김
        if ( GameManager.main.aGameMode == GameMode.Tutorial)
        {
            Logger.LogWarning("RequestBanner isClearTutorial is FALSE!");
            return;
        }

        // An existing banner is reshown before any network check, so hiding it and requesting
        // again needs no round trip.
        if (mBannerAd != null)
        {
            mBannerAd.Show();
            return;
        }

        Logger.LogWarning("RequestBanner()");

        if (GameManager.main.vHttpNetwork.aIsConnected == false)
        {
            return;
        }

        if (this.gameObject.activeInHierarchy == false)
        {
            Logger.LogWarning("if (!gameObject.activeInHierarchy)");
            return;
        }

        if (this.aIsBannerRequesting)
        {
            Logger.LogWarning("if (aIsBannerRequesting)");
            return;
        }

        if (this.aBannerState == BannerState.Ready)
        {
            Logger.LogWarning("if (aBannerState == BannerState.Ready)");
            return;
        }

        if (this.mBannerAd == null && !this.aIsBannerRequesting)
        {
            StartCoroutine(_RequestBanner());
        }
    }
    /// <summary>
    /// Sets the flag before the 0.1-second wait, so repeated RequestBanner calls meanwhile don't
    /// start a second loop. It then asks for a BANNER_50 banner every 6 seconds until
    /// OnAdAvailable, OnAdNotAvailable or OnRequestFail clears the flag.
    /// </summary>
    IEnumerator _RequestBanner()
    {
        aIsBannerRequesting = true;
        yield return new WaitForSeconds(0.1f);
        do
        {
            Logger.LogWarning("_RequestBanner.Create().Request()");

            FyberPlugin.BannerRequester.Create()
                .WithNetworkSize(FacebookNetworkBannerSizes.BANNER_50)
                .Request();
            yield return new WaitForSeconds(cBannerRetryDelay);
        } while (this.aIsBannerRequesting == true);
    }
    #endregion

    #region 코루틴

    /// <summary>
    /// Re-sends every 6 seconds with no try limit until a callback clears the flag.
    /// </summary>
    IEnumerator _RequestOfferWall()
    {
        this.aIsOfferWallRequesting = true;
        do
        {
            Logger.LogWarning("OfferWallRequester.Create().Request()");

            FyberPlugin.OfferWallRequester.Create()
                .Request();

            yield return new WaitForSeconds(cOfferWallRetryDelay);
        } while (this.aIsOfferWallRequesting == true); //.. 요청중인경우 계속 리퀘스트 한다
    }

    IEnumerator _RequestRewardedVideo()
    {
        // After two unfilled sends, the next start only zeroes the count and clears the flag
        // without sending, so OnAdNotAvailable's immediate re-request stops repeating. The start
        // after that may try again.
        if (mTryCountRewardedVideo >= 2)
        {
            Logger.LogWarning("_RequestRewardedVideo FAIL! max try count!");
            mTryCountRewardedVideo = 0;
            aIsRewardedVideoRequesting = false;

            yield break;
        }

        this.aIsRewardedVideoRequesting = true;
        do
        {
            Logger.LogWarning("RewardedVideoRequester.Create().Request()");

            var iRewardedVideoRequester = FyberPlugin.RewardedVideoRequester.Create();
            iRewardedVideoRequester.Request();

            mTryCountRewardedVideo++;
            // Each send counts, even if the loop came back round because another coroutine had set
            // the flag again.
            yield return new WaitForSeconds(cRewardedVideoRetryDelay);
        } while (this.aIsRewardedVideoRequesting == true); //.. 요청중인경우 계속 리퀘스트 한다
    }

    #endregion

    #region 이벤트(액션)

    //..request callbacks
    // .. Ad is #ready
    private void OnAdAvailable(Ad ad)
    {
        Logger.LogWarning("OnAdAvailable() ad.AdFormat=" + ad.AdFormat);

        // Stores the filled ad for its format, marks it Ready and clears the requesting flag,
        // which ends the matching retry loop at its next check.
        switch (ad.AdFormat)
        {
            case FyberPlugin.AdFormat.OFFER_WALL:

                this.mOfferWallAd = ad;

                this.aOfferWallState = OfferWallState.Ready;
                this.aIsOfferWallRequesting = false;
                break;
            case FyberPlugin.AdFormat.REWARDED_VIDEO:

                this.mRewardedVideoAd = ad;

                this.aRewardedVideoState = RewardedVideoState.Ready;
                this.aIsRewardedVideoRequesting = false;
                this.mTryCountRewardedVideo = 0;
                break;
            case FyberPlugin.AdFormat.BANNER:

                // A banner-format ad that is not a BannerAd is only logged, and its request loop
                // keeps running.
                this.mBannerAd = ad as BannerAd;
                if (this.mBannerAd == null)
                {
                    Logger.LogWarning("OnAdAvailable() ad.AdFormat=" + ad.AdFormat);
                }
                else
                {
                    this.aBannerState = BannerState.Ready;
                    this.aIsBannerRequesting = false;

                    // Start() 호출 시 베너 자동 표시
                    mBannerAd.DisplayAtBottom().Start();
                }
                break;
        }
    }

    // .. Ad is not available
    private void OnAdNotAvailable(FyberPlugin.AdFormat adFormat)
    {
        Logger.LogWarning("OnAdNotAvailable() adFormat=" + adFormat);

        // Clears the stored ad and flag. Offer wall and banner then stop retrying, while rewarded
        // video asks again at once through RequestRewardedVideo.
        switch (adFormat)
        {
            case FyberPlugin.AdFormat.OFFER_WALL:
                this.mOfferWallAd = null;
                this.aIsOfferWallRequesting = false;

                break;
            case FyberPlugin.AdFormat.REWARDED_VIDEO:
                this.mRewardedVideoAd = null;
                this.aIsRewardedVideoRequesting = false;

                this.RequestRewardedVideo();
                break;
            case FyberPlugin.AdFormat.BANNER:

                // A banner already on screen is destroyed, so the next RequestBanner fetches a new
                // one instead of reshowing it.
                if ( mBannerAd != null )
                {
                    mBannerAd.Destroy();
                }
                mBannerAd = null;
                this.aIsBannerRequesting = false;
                break;
        }
    }

    // .. Ad request has failed
    private void OnRequestFail(RequestError error)
    {
        Logger.LogError("OnRequestError: " + error.Description);

        // The error names no format, so all three request loops are stopped and the popup's
        // loading state is cleared.
        this.aIsOfferWallRequesting = false;
        this.aIsRewardedVideoRequesting = false;
        this.aIsBannerRequesting = false;

        _DisableLoading();
    }

    // Ad is #started
    private void OnAdStarted(Ad ad)
    {
        Logger.LogWarning("OnAdStarted() ad.AdFormat=" + ad.AdFormat);

        switch (ad.AdFormat)
        {
            case FyberPlugin.AdFormat.OFFER_WALL:

                this.mOfferWallAd = null; //.. 시작한 경우 다음 fill 을 위해 null
                this.aOfferWallState = OfferWallState.IsNotReady;
                break;
            case FyberPlugin.AdFormat.REWARDED_VIDEO:

                this.mRewardedVideoAd = null; //.. 시작한 경우 다음 fill 을 위해 null
                this.aRewardedVideoState = RewardedVideoState.IsNotReady;
                // Background music stays muted while the video plays; OnAdFinished unmutes it.
                SoundManager.main.vBgmAudio.mute = true;
                break;
            case FyberPlugin.AdFormat.BANNER:
                this.aBannerState = BannerState.IsNotReady;

                break;
        }
    }

    // .. Ad finished with some result
    private void OnAdFinished(AdResult result)
    {
        switch (result.AdFormat)
        {
            case FyberPlugin.AdFormat.OFFER_WALL:
                Logger.LogWarning("OfferWall closed with result: " + result.Status + " and message: " + result.Message);

                // With OK status, a currency check follows and OnCurrencyResponse pays the reward;
                // any other status reports failure at once.
                if (result.Status == AdStatus.OK)
                {
                    Logger.LogWarning("OnAdFinished(OFFER_WALL) VirtualCurrencyRequester.Create().Request()");
                    FyberPlugin.VirtualCurrencyRequester.Create()
                        .NotifyUserOnReward(false)
                        .ForCurrencyId("jewel")
                        .Request();
                }
                else
                {
                    if(aOnOfferWallFinishedDelegate != null)
                        aOnOfferWallFinishedDelegate(false);
                }

                break;
            case FyberPlugin.AdFormat.REWARDED_VIDEO:
                SoundManager.main.vBgmAudio.mute = false;
                Logger.LogWarning("RewardedVideo closed with result: " + result.Status + " and message: " + result.Message);

                // A video counts as finished when the status is OK and either the SDK sends
                // CLOSE_FINISHED or the focus stamps span at least 15 seconds. For example, focus
                // lost at 0 s and regained at 20 s with OK qualifies without CLOSE_FINISHED, while
                // a 10 s span does not.
                bool iIsClosedFinished = result.Status == AdStatus.OK && result.Message == "CLOSE_FINISHED";
                TimeSpan iWatchDuration = mVideoWatchEndTime - mVideoWatchStartTime;
                bool iIsWatchedLongEnough = result.Status == AdStatus.OK && iWatchDuration.TotalSeconds >= 15;
                bool iIsFinidhed = iIsClosedFinished || iIsWatchedLongEnough;

                if (iIsFinidhed)
                {
                    Logger.LogWarning("OnAdFinished(REWARDED_VIDEO) VirtualCurrencyRequester.Create().Request()");

                    if ( aActiveRewardedVideoType == RewardedVideoType.FreeCharge )
                    {
                        // FreeCharge asks the server with type 1 and amount 0. The reply's
                        // addValue is added to aRewardedVideoRewardGold and the AD_MOVIE
                        // free-reward data is updated before the delegate fires.
                        GameManager.main.vHttpNetwork.Request_GetFreeChargeReward(1, 0, (pError, pUserInfo) =>
                        {
                            var iData = (Dictionary<string, object>)pUserInfo;

                            // Each field is parsed from its string form, so a missing key or
                            // non-numeric value throws inside this callback.
                            int iResultValue = int.Parse(iData["resultValue"].ToString());
                            int iEventType = int.Parse(iData["free_reward_type"].ToString());
                            DateTime iCurrentUTC = DateTime.Parse((string)iData["recv_date"]).ToUniversalTime();

                            int iTodayCount = int.Parse(iData["today_count"].ToString());

                            int iAddValue = int.Parse(iData["addValue"].ToString());

                            aRewardedVideoRewardGold += iAddValue;

                            //.. 무료보상 시작
                            GameManager.main.vUserData.SetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.AD_MOVIE, iCurrentUTC, iTodayCount);
                            if (aOnRewardedVideoFinishedDelegate != null)
                                aOnRewardedVideoFinishedDelegate(true);

                            ResetTryCount();

                            GameManager.main.vAnalytics.LogFreeGoldPathAdReward("Normal");

                        });
                    }
                    else if ( aActiveRewardedVideoType == RewardedVideoType.OneMore )
                    {
                        // OneMore follows the FreeCharge path but sends server type 5 and updates
                        // the AD_MOVIE_AGAIN data.
                        GameManager.main.vHttpNetwork.Request_GetFreeChargeReward(5, 0, (pError, pUserInfo) =>
                        {
                            var iData = (Dictionary<string, object>)pUserInfo;

                            int iResultValue = int.Parse(iData["resultValue"].ToString());
                            int iEventType = int.Parse(iData["free_reward_type"].ToString());
                            DateTime iCurrentUTC = DateTime.Parse((string)iData["recv_date"]).ToUniversalTime();

                            int iTodayCount = int.Parse(iData["today_count"].ToString());

                            int iAddValue = int.Parse(iData["addValue"].ToString());

                            aRewardedVideoRewardGold += iAddValue;

                            //.. 무료보상 시작
                            GameManager.main.vUserData.SetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.AD_MOVIE_AGAIN, iCurrentUTC, iTodayCount);
                            if (aOnRewardedVideoFinishedDelegate != null)
                                aOnRewardedVideoFinishedDelegate(true);

                            ResetTryCount();

                            GameManager.main.vAnalytics.LogFreeGoldPathAdReward("OneMore");

                        });
                    }
                    else if ( aActiveRewardedVideoType == RewardedVideoType.TreasureBox )
                    {
                        // TreasureBox and FreebieBox report success with no server call from this
                        // class.
                        if (aOnRewardedVideoFinishedDelegate != null)
                            aOnRewardedVideoFinishedDelegate(true);
                    }
                    else if ( aActiveRewardedVideoType == RewardedVideoType.FreebieBox )
                    {
                        if (aOnRewardedVideoFinishedDelegate != null)
                            aOnRewardedVideoFinishedDelegate(true);
                    }
                }
                else
                {
                    // iIsFinidhed is false on this branch, so the delegate learns the video did
                    // not qualify.
                    if (aOnRewardedVideoFinishedDelegate != null)
                        aOnRewardedVideoFinishedDelegate(iIsFinidhed);
                }
                break;
        }

    }

    private void OnCurrencyResponse(VirtualCurrencyResponse response)
    {
        Logger.LogWarning("OnCurrencyResponse() Delta of coins: " + response.DeltaOfCoins + ". Transaction ID: " + response.LatestTransactionId + ".\nCurreny ID: " + response.CurrencyId + ". Currency Name: " + response.CurrencyName + ". Is the default currency?: " + response.DefaultCurrency);

        // Only a nonzero delta for the currency named Diamond is paid, even though the request
        // names the jewel currency id.
        if (response.CurrencyName == "Diamond" &&
            response.DeltaOfCoins != 0)
        {
            int iDeltaCoin = (int)response.DeltaOfCoins;

            // Type 2 sends the delta to the server. On reply the OFFER_WALL free-reward data is
            // updated and the delta is added to aOfferWallRewardGold, so deltas of 30 and then 20
            // give 50 until ResetOfferWall.
            GameManager.main.vHttpNetwork.Request_GetFreeChargeReward(2, iDeltaCoin, (pError, pUserInfo) =>
            {
                var iData = (Dictionary<string, object>)pUserInfo;

                int iResultValue = int.Parse(iData["resultValue"].ToString());
                int iEventType = int.Parse(iData["free_reward_type"].ToString());
                DateTime iCurrentUTC = DateTime.Parse((string)iData["recv_date"]).ToUniversalTime();

                int iTodayCount = int.Parse(iData["today_count"].ToString());

                //.. 무료보상 시작
                GameManager.main.vUserData.SetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.OFFER_WALL, iCurrentUTC, iTodayCount);

                aOfferWallRewardGold += iDeltaCoin;

                Logger.Log("aOfferWallRewardGold=" + aOfferWallRewardGold);

                if (aOnOfferWallFinishedDelegate != null)
                    aOnOfferWallFinishedDelegate(true);

                ResetTryCount();

                GameManager.main.vAnalytics.LogFreeDiamondPathOfferWall();

            });
        }
        else if(aIsCheckLatestClick == LatestClickType.OfferWall)
        {
            Logger.LogWarning("OnCurrencyResponse OfferWall is no Value!");

            if (aOnOfferWallFinishedDelegate != null)
                aOnOfferWallFinishedDelegate(false);
        }
    }

    private void OnCurrencyErrorResponse(VirtualCurrencyErrorResponse vcsError)
    {
        Logger.LogWarning($"OnCurrencyErrorResponse() Delta of coins request failed.\nError Type: {vcsError.Type}\nError Code: {vcsError.Code}\nError Message: {vcsError.Message}");

        // Starts a single retry loop for an offer-wall click; the flag check stops repeated errors
        // from launching more loops.
        if (aIsCheckLatestClick == LatestClickType.OfferWall && aIsVirtualCurrencyRequest == false )
        {
            aIsVirtualCurrencyRequest = true;
            StartCoroutine(CheckVirtualCurrencyRequest());
        }
    }

    //베너 콜백
    private void OnBannerAdClicked(BannerAd pBannerAd)
    {
        Logger.LogWarning("OnBannerAdClicked");
    }

    private void OnBannerAdError(BannerAd pBannerAd, string pError)
    {
        Logger.LogWarning("OnBannerAdError Error : " + pError);
    }

    private void OnBannerAdLoaded(BannerAd pBannerAd)
    {
        Logger.LogWarning("OnBannerAdLoaded");
    }

    private void OnBannerAdLeftApplication(BannerAd pBannerAd)
    {
        Logger.LogWarning("OnBannerAdLeftApplication");
    }

    private void OnBannerAdWillPresentModalView(BannerAd pBannerAd)
    {
        Logger.LogWarning("OnBannerAdWillPresentModalView");

    }

    private void OnBannerAdDidDismissModalView(BannerAd pBannerAd)
    {
        Logger.LogWarning("OnBannerAdDidDismissModalView");

    }

    #endregion
}

/*
 * Drives the loading scene from startup until the first lobby or stage loads. Start hides the
 * login popup and slider, then launches _Load, a coroutine that runs the startup checks in turn
 * and waits on a shared completion flag between them: maintenance, version, Korean clause
 * agreement, GDPR region, then the data table load that feeds the progress slider. Login then
 * happens either through the login popup buttons or with the stored platform. StartLogin checks
 * the server before calling the platform login, and OnCompletePlatformLogin passes a successful
 * platform login on to BribevelPlus. The file also holds a debug log popup and the push-consent
 * notice used by the clause step.
 */
using UnityEngine;
using UnityEngine.UI;
using FyberPlugin;
using System.Collections;
using System.Collections.Generic;

public class LoadingControl : MonoBehaviour
{
    const float cUpdateLoginInputDelay = 1.0f;

	public float vLoadingDelay = 1.5f;
    public float vLoginPopUpDelay = 1.0f;
	public Slider vLoadingSlider;
	public GameObject vLoginPopUpObject;
	public TextAsset vEulaTextAsset;
	public TextAsset vPrivacyPolicyTextAsset;
	public GameObject vLoadingTestPopUpObject;
   
    public bool vIsTestPopUp;

	public KeyCode vBackButtonKeyCode1 = KeyCode.Backspace;
	public KeyCode vBackButtonKeyCode2 = KeyCode.Escape;

	public ClauseAgreePopup vClauseAgreePopup;
    public PushStateInfo vPushStateInfo;

	/// <summary>
	/// UpdateLoginSlider sets this start time, and _UpdateLoadingSlider measures elapsed real time
	/// from it.
	/// </summary>
	float mLoadingStartTime;
    bool mIsLoginInputFocused;
    bool mIsLoginInputEditing;
    bool mIsValidLoginInput;
    bool mIsUpdateLoginInput;
    Color mLoginInputFieldNullTextColor;
    /// <summary>
    /// StartLogin's server-check callback reads this, so it must be set before StartLogin runs.
    /// </summary>
    GamePlatformProtocol.PLATFORM_TYPE mChoosenPlatform;
    /// <summary>
    /// Progress reported by the data table loader as current step and total;
    /// UpdateLoadingSliderByDataTable turns them into the slider target.
    /// </summary>
    int mCurSlidingLevel;
    int mMaxSlidingLevel;

	void Start()
	{
		if(vLoadingSlider == null)
		{
            Logger.LogError("vLoadingSlider is empty - " + this);
		}

		if(vLoginPopUpObject == null)
		{
            Logger.LogError("vLoginPopUpObject is empty - " + this);
		}

		if(vEulaTextAsset == null)
		{
            Logger.LogError("vEulaTextAsset is empty - " + this);
		}

		if(vPrivacyPolicyTextAsset == null)
		{
            Logger.LogError("vPrivacyPolicyTextAsset is empty - " + this);
		}

		if(vLoadingTestPopUpObject == null)
		{
            Logger.LogError("vLoadingTestPopUpObject is empty - " + this);
		}

		if(GameManager.main == null)
		{
            Logger.LogError("can't find GameManager - " + this);
		}
        
        // The login popup and slider start hidden, and _Load shows each when its stage is reached;
        // the test popup is shown only when vIsTestPopUp is set.
        vLoginPopUpObject.SetActive(false);
        vLoadingSlider.gameObject.SetActive(false);
        vLoadingTestPopUpObject.SetActive(vIsTestPopUp);

        vLoadingSlider.value = 0f;

        StartCoroutine(_Load());

        LobbyNoticePopup.sMustShow = true;
	}

	void Update()
	{
        // 로딩 중 다른 씬으로 넘어갔을 경우에 대한 예외 처리
        if (GameManager.main.gameObject.activeInHierarchy)
        {
            // Either back key quits with no delay at any point while the GameManager object is
            // active.
            if (Input.GetKeyUp(vBackButtonKeyCode1) || Input.GetKeyUp(vBackButtonKeyCode2))
            {
                Logger.Log("Update() GameManager.main.QuitApp() - " + this);
                GameManager.main.QuitApp(0f);
            }
        }		
	}

	public string[] LoadEulaStrings()
	{
		return TextUtil.LoadLines(vEulaTextAsset.text);
	}

	public string[] LoadPrivacyPolicyStrings()
	{
		return TextUtil.LoadLines(vPrivacyPolicyTextAsset.text);
	}

	public void ToggleLoadingTestPopUp()
	{
		// XOR with true negates the current active state, so each call flips the popup on or off.
		vLoadingTestPopUpObject.SetActive(vLoadingTestPopUpObject.activeInHierarchy ^ true);
	}
    #region LOGIN
    public void OnLoginFaceBook()
    {
        // Hides the login buttons first. The platform must then be stored before StartLogin,
        // because StartLogin's callback reads mChoosenPlatform.
        OnClickLogin();
        this.mChoosenPlatform = GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK;
        StartLogin();
    }
    
    public void OnLoginGuest()
    {
        OnClickLogin();
        this.mChoosenPlatform = GamePlatformProtocol.PLATFORM_TYPE.GUEST;
        StartLogin();
    }
    void OnClickLogin()
    {
        // Deactivates every direct child of the login popup but leaves the popup itself active, so
        // _ShwoLoginPopup keeps waiting for authentication.
        for (int i = 0; i < vLoginPopUpObject.transform.childCount; i++)
        {
            vLoginPopUpObject.transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// On platform success, the SNS login is passed on to BribevelPlus with ShowAlert as its failure
    /// action. A cancelled or failed platform login offers only the quit button.
    /// </summary>
    public void OnCompletePlatformLogin(GamePlatformProtocol.ResponseData pResponseData)
    {
        if (pResponseData.vSuccess)
        {
            // ShowAlert is registered before the SNS login so that a server-side login failure
            // ends in the quit prompt; _Load clears it again once authenticated.
            GameManager.main.vBribevelPlus.aLoginFailuerAction = this.ShowAlert; 
            IGamePlatformProtocol platform = GameManager.main.GetPlatformProtocol(mChoosenPlatform);           
            GameManager.main.vBribevelPlus.LoginByProviderSNS(platform);
        }
            else
            {
                // The message box offers only OK, and its handler quits the app.
                CommonPopup.MessageBox("계정 연동이 취소 되었습니다. 잠시 후 다시 시도해주세요", "PopUp_Social_Login_Fail", 
                UIPopupState.OK, UIPopupImageList.WARNING, null, (state) =>
                {
                    QuitGame();
                    return;
                });                
            }
        
    }
    /// <summary>
    /// Shared failure path for an unreachable server (from StartLogin) and a failed BribevelPlus
    /// login: it shows a warning whose OK button quits.
    /// </summary>
    void ShowAlert()
    {
        CommonPopup.MessageBox("현재 게임서버에 접속할 수 없습니다. 잠시 후 다시 시도해주세요", "PopUp_Login_Fail", 
            UIPopupState.OK, UIPopupImageList.WARNING, null, (state) =>
            {
                QuitGame();
                return;
            });
    }

    /// <summary>
    /// OnClick PopUp 어플로 넘어가기.
    /// </summary>
    public void OnClickOffLine_SingleVersion()
    {
        // Opens the Android URL from GameConfig whatever platform is running.
        Application.OpenURL(GameConfig.get.aSingleVersionUrlAndroid);
    }

    public void QuitGame()
    {
        Logger.Log("QuitGame - " + this);
        GameManager.main.QuitApp(0f);        
    }
    #endregion
    IEnumerator UpdateLoadingSliderByDataTable()
    {
        this.mCurSlidingLevel = 0;
        this.mMaxSlidingLevel = 0;

        vLoadingSlider.value = 0f;
        vLoadingSlider.gameObject.SetActive(true);

        while (true)
        {
            float lTarget = (float)this.mCurSlidingLevel / (float)this.mMaxSlidingLevel;

            if (vLoadingSlider.value < lTarget)
            {
                // Lerp uses the target itself as the step, so each frame covers that fraction of
                // the remaining gap. At target 0.75, a value of 0.2 becomes 0.2 + 0.55 × 0.75 =
                // 0.6125. Only at target 1 does the step reach the end in one frame, and that is
                // what lets the exact equality below end the coroutine.
                vLoadingSlider.value = Mathf.Lerp(vLoadingSlider.value, lTarget, lTarget);
                if (vLoadingSlider.value == 1f)
                    break;
            }

            yield return null;
        }
    }

	void _UpdateLoadingSlider()
	{
		if(vLoadingSlider == null)
		{
			return;
		}
		float lTime = Time.realtimeSinceStartup - mLoadingStartTime;
		// The fill is elapsed real time over vLoadingDelay; for example, 2 s into a 4 s delay
		// gives 0.5.
		vLoadingSlider.value = lTime/vLoadingDelay;
	}

    IEnumerator _ShwoLoginPopup()
    {
        yield return new WaitForSeconds(vLoginPopUpDelay);
        vLoginPopUpObject.SetActive(true);
        // After the delay, the popup is polled once per frame until authentication hides it; the
        // loop also ends if anything else deactivates the popup.
        while (vLoginPopUpObject.activeInHierarchy)
        {
            if (GameManager.main.aIsAuthenticated)
            {
                vLoginPopUpObject.SetActive(false);
            }
            yield return null;
        }
    }	

	IEnumerator _Load()
	{
		// GameManager is activated first and given one frame before any of its managers are
		// called.
		GameManager.main.gameObject.SetActive(true);
        yield return null;

        // One flag and one callback serve every step. The flag must be reset to false before each
        // step, or the next WaitUntil would pass at once on the previous step's completion.
        bool lOK = false;
        System.Action lCompleted = delegate { lOK = true; };

        GameManager.main.vPatchMgr.CheckMaintenanceInfo(lCompleted);
        yield return new WaitUntil(() => { return lOK; });

        lOK = false;
        GameManager.main.vPatchMgr.CheckVersionInfo(lCompleted);
		yield return new WaitUntil(() => { return lOK; });

        lOK = false;
        StartCoroutine(this.CheckKoreanClausePopup(lCompleted));
        yield return new WaitUntil(() => { return lOK; });

        // The GDPR region check runs only when BribevelPlus reports that it has not been done yet.
        if (!GameManager.main.vBribevelPlus.IsCheckGDPR())
        {
            lOK = false;
            StartCoroutine(this._CheckGDPRCountry(lCompleted));
            yield return new WaitUntil(() => { return lOK; });
        }
        
        // Runs on every path, with or without the GDPR step.
        FyberPlugin.User.SetGdprConsent(true);

        // The slider coroutine runs alongside the loader and follows the levels written by the
        // callback below.
        StartCoroutine(this.UpdateLoadingSliderByDataTable());

        lOK = false;
        // The loader reports (step, total), and completion is taken as step equal to total, for
        // example (12, 12).
        GameManager.main.vPatchMgr.StartLoadDataTable((i, max) =>
        {
            this.mCurSlidingLevel = i;
            this.mMaxSlidingLevel = max;

            if (i == max)
                lOK = true;
        });
        yield return new WaitUntil(() => { return lOK; });

        GameManager.main.OnDataTableLoaded();        

		// New accounts, except ONLINE ones, pick a platform in the login popup; every other account
		// signs in again with its stored platform type.
		if (GameManager.main.aIsNewAccount && GameManager.main.aAccountType != PPFAccount.ACCOUNT_TYPE.ONLINE)
		{
			// Waits for the whole popup coroutine, which ends once the user is authenticated
			// through the buttons or the popup is closed.
			yield return StartCoroutine(this._ShwoLoginPopup());
		}
		else
		{
            this.mChoosenPlatform = GameManager.main.aPlatformType;
            StartLogin();            
			// Authentication is polled each frame; a failed login leaves this waiting behind the
			// quit prompt from ShowAlert or the platform-failure message.
			yield return new WaitUntil(() => { return GameManager.main.aIsAuthenticated; });
        }

        SoundManager.main.LoadPreLoadingSounds();
        
		yield return null;
        // Login is finished, so later BribevelPlus login failures no longer call this object's
        // ShowAlert.
        GameManager.main.vBribevelPlus.aLoginFailuerAction = null;
        GameManager.main.vGameAlarm.RecvAlarm(SystemNoticeAlarm.NewInstance("Welcome! Let's Jump"));

        // An account with aUnRegist of 1 or more gets a warning whose OK and cancel both quit. The
        // yield break stops the lobby or stage from loading.
        if (GameManager.main.vUserData.aUnRegist >= 1)
        {
            CommonPopup.MessageBox("탈퇴 유저 로그인 경고", "PopupUnRegist_Login_Warn", UIPopupState.OK, UIPopupImageList.NONE, null,
                 (okstate) => {
                     GameManager.main.QuitApp(0f);
                 }, (cancelstate) => {
                     GameManager.main.QuitApp(0f);
                 });
            yield break;
        }

        GameManager.main.vAnalytics.LogDayCount();
        
		// First-time players go straight into the stage for the jump map spec at index 0 with
		// background music stopped; all others go to the lobby.
		if(GameManager.main.vUserData.IsFirstTutorial())
		{
			GameManager.main.vUserData.SetPlayerJumpMap(JumpMapSpecTable.get.GetSpecByIdx(0));
			GameManager.main.LoadStage();
			SoundManager.main.StopBgm();
		}
		else
		{
			GameManager.main.LoadLobby();
		}
	}

    void StartLogin()
    {
        // The server alive check runs before any platform login. Error 0 continues to the
        // platform's OnLogin with OnCompletePlatformLogin as its callback; any other code shows
        // the quit alert.
        GameManager.main.vHttpNetwork.Request_Check_Alive((pError, pUserInfo) =>
        {
            if(pError == 0)
            {
                IGamePlatformProtocol platform = GameManager.main.GetPlatformProtocol(mChoosenPlatform);
                platform.OnLogin(OnCompletePlatformLogin);
            }
            else
            {
                ShowAlert();
            }
        });
    }

    IEnumerator UpdateLoginSlider()
    {
        // vLoadingDelay is raised by 2.5 on each call. The loop makes at most 200 updates, waiting
        // 2.5 / 200 = 0.0125 s between them, and stops early once authenticated.
        mLoadingStartTime = Time.realtimeSinceStartup;
        float lLoopDelay = 2.5f;
        int lMaxLoopCnt = 200;
        int lLoopCnt = 0;
        vLoadingDelay += lLoopDelay;
        
        while (true)
        {
            if (lLoopCnt >= lMaxLoopCnt)
                break;
            _UpdateLoadingSlider();
            yield return new WaitForSeconds(lLoopDelay / lMaxLoopCnt);
            lLoopCnt += 1;
            if (GameManager.main.aIsAuthenticated)
                break;
        }
    }
    

    IEnumerator CheckKoreanClausePopup(System.Action pCallback)
    {
        // The clause popup appears only for a Korean system language when the Korea privacy
        // agreement has not been stored yet; otherwise the callback fires at once.
        if(Application.systemLanguage == SystemLanguage.Korean &&
             GameManager.main.GetKoreaPrivacy() == false)
        {
            vClauseAgreePopup.Init();
            
            while (true)
            {
                // Polled each frame until every clause is agreed. Then the advertising policy, the
                // stored agreement and push permission are all set to true, and the push notice
                // shows for 1.5 s before the callback.
                if (vClauseAgreePopup.IsAllAgree())
                {
                    BribevelPlus.Unity.PPPlugController.Instance.SetAdvertisePolicyLocal(true, true);
                    
                    vClauseAgreePopup.gameObject.SetActive(false);

                    GameManager.main.SetKoreaPrivacy(true);
                    GameManager.main.vLocalNotificationMgr.aIsPushAllow = true;

                    vPushStateInfo.Init(true);

                    yield return new WaitForSeconds(1.5f);
                    vPushStateInfo.gameObject.SetActive(false);

                    pCallback.Invoke();
                    break;
                }
                else
                {
                    yield return null;
                }
            }            
        }
        else
        {
            pCallback.Invoke();
        }
    }

    IEnumerator _CheckGDPRCountry(System.Action pCallback)
    {
        // The result handler is set before GetLocale is called so that it handles the reply. An
        // empty locale, the value "00" or a failed request all count as outside the EU.
        GameManager.main.vBribevelPlus.aResultGetGDPRLocale = (bool success) => {
            if (success)
            {
                string gdprLocale = GameManager.main.vBribevelPlus.aGDPRLocale;
                Logger.Log("bribevel aGDPRLocale: " + gdprLocale);
                if (string.IsNullOrEmpty(gdprLocale) || gdprLocale == "00")
                {
                    Logger.Log("bribevel aGDPRLocale     IsNullOrEmpty IsNullOrEmpty ");
                    GameManager.main.vBribevelPlus.aGDPRState = GameBribevelPlus.GDPR_CHECK_STATE.EU_NO;
                } else {
                    if (GameManager.main.vBribevelPlus.IsEUCountry(gdprLocale))
                    {
                        GameManager.main.vBribevelPlus.aGDPRState = GameBribevelPlus.GDPR_CHECK_STATE.EU_YES;
                    }
                    else
                    {
                        GameManager.main.vBribevelPlus.aGDPRState = GameBribevelPlus.GDPR_CHECK_STATE.EU_NO;
                    }
                    Logger.Log("bribevel aGDPRLocale     SUCESS : " + GameManager.main.vBribevelPlus.aGDPRState.ToString());
                }
            }
            else
            {
                Logger.Log("bribevel aGDPRLocale     FAIL !");
                GameManager.main.vBribevelPlus.aGDPRState = GameBribevelPlus.GDPR_CHECK_STATE.EU_NO;
            }
        };

        GameManager.main.vBribevelPlus.GetLocale();

        // Polls the state every 0.1 s. Any state other than NONE ends the wait, and after about 3
        // s of polling the state is forced to EU_NO.
        float fRequestGDPRTime = 0.0f;
        while (true)
        {
            if (GameManager.main.vBribevelPlus.aGDPRState != GameBribevelPlus.GDPR_CHECK_STATE.NONE)
            {
                break;
            }

            if (fRequestGDPRTime >= 3.0f)
            {
                Logger.Log("bribevel aGDPRLocale     TIME OVER !");
                GameManager.main.vBribevelPlus.aGDPRState = GameBribevelPlus.GDPR_CHECK_STATE.EU_NO;
                break;
            }

            fRequestGDPRTime += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        // Only a GDPR country gets the consent popup, and loading waits each frame until its agree
        // button is clicked; pCallback runs on every path.
        if (GameManager.main.vBribevelPlus.IsGDPRCountry())
        {
            GDPRPopup lGDPRPopup = ObjectUtil.InstantiateComponentObject<GDPRPopup>("Prefabs0/Popup/Popup_GDPR");
            lGDPRPopup.Init(GDPRPopup.GDPR_AGREE_POPUP_TYPE.LOADING);

            while (true)
            {
                if (lGDPRPopup.IsAgreeClick())
                {
                    break;
                }
                else
                {
                    yield return null;
                }
            }
        }        

        pCallback.Invoke();
    }
}

public class LoadingTestPopUp : MonoBehaviour
{
    const float cUpdateLoginInputDelay = 1.0f;
    public Text vLogText;
	public GameObject vPopUpOpenButton;
	
	void Awake()
	{
		if(vLogText == null)
		{
            Logger.Log("vLogText is empty - " + this);
		}
		if(vPopUpOpenButton == null)
		{
            Logger.Log("vPopUpOpenButton is empty - " + this);
		}
        ClearLog();
    }

	void OnEnable()
	{
		// While the test popup is shown its open button is hidden, and disabling the popup brings
		// the button back.
		vPopUpOpenButton.SetActive(false);
	}
    
	void OnDisable()
	{
		vPopUpOpenButton.SetActive(true);
	}

    public void ClearLog()
    {
        vLogText.text = string.Empty;
    }

	public void PrintLog(string pLog)
	{
        // Appends with no separator, so callers must add their own line breaks.
        vLogText.text += pLog;
	}
}

public class PushStateInfo : MonoBehaviour
{
    public Text vInfoText;

    public void Init(bool pPushOnOff)
    {
        StopCoroutine(this._StartInActiveTimer());

        gameObject.SetActive(true);
        System.DateTime lNow = System.DateTime.Now;
        // The date is written as year.month.day with no zero padding, above a consent or refusal
        // line that names the app.
        string lDateStr = string.Format("{0}.{1}.{2}", lNow.Year, lNow.Month, lNow.Day);
        
        string lContentStr = string.Empty;
        if (pPushOnOff)
            lContentStr = string.Format("[{0}] 푸시 수신동의가 처리되었습니다.", Application.productName);
        else
            lContentStr = string.Format("[{0}] 푸시 수신거부가 처리되었습니다.", Application.productName);

        vInfoText.text = lDateStr + "\n" + lContentStr;
    }

    void OnDisable()
    {
        gameObject.SetActive(false);
    }    

    public void StartInActiveTimer()
    {
        // Hides the notice after 1.5 s; CheckKoreanClausePopup hides the notice itself instead of
        // calling this.
        StartCoroutine(this._StartInActiveTimer());
    }

    IEnumerator _StartInActiveTimer()
    {
        yield return new WaitForSeconds(1.5f);
        gameObject.SetActive(false);
    }
}

/*
 * Runs the options popup. Awake calls Initilize, which seeds fields from SoundManager and calls
 * LoadOptionData. LoadOptionData copies the stored volume, effect, light, push, account and
 * version state into the widgets and builds the language list. After that, each UI callback writes
 * its choice back through SoundManager or GameManager, and most callbacks save right away. A
 * language change saves and restarts loading. Account removal runs a warning box, then a confirm
 * box, then a network request, each box opened a frame after the one before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionManager : PopUpManagerObject
{

    /// <summary>
    /// Holds the last value given to SetMusicVolume. Initilize fills it from SoundManager and Start
    /// applies it again.
    /// </summary>
    public float musicVolume;
    public float masterVolume;
    public bool effectOn;
    public bool lightOn;
    public bool airPlaneMode;

    public int currentLanguege;
    public bool isWifiActivate;

    /// <summary>
    /// Tinted with mOffColor when the master volume is zero or below, and with mOnColor otherwise.
    /// </summary>
    public Image vVol;
    public Image vMusic;
    public Slider vMusicSlider;
    public Slider vMasterSlider;
    /// <summary>
    /// Each option has an on toggle and an off toggle. Both labels are recoloured after every
    /// change so each label follows its own isOn.
    /// </summary>
    public Toggle vEffectToggleOn;
    public Toggle vEffectToggleOff;
    public Toggle vLightToggleOn;
    public Toggle vLightToggleOff;
    public Toggle vPushToogleOn;      // 푸시알림 온 Toggle
    public Toggle vPushToogleOff;          // 푸시알림 오프 Toggle

    // 언어 변경
    public GameObject vLanguagePrefab;
    public GameObject vLanguageActiveObj;
    public Transform vLanguageItemParent;

    // 버전표시
    public Text vVersionText;       // 버전 확인 Text
    public GameObject vButtonVersionUpdate;      // 버전 확인하기 버튼 오브젝트(업데이트 필요시 출력됨)
    public GameObject vButtonVersionLatest;      // 버전 최신 버튼 오브젝트(업데이트 필요 없을때 출력됨)

    // 계정
    public Text vID;            // 계정ID
    public GameObject vGuest;       // 게스트 토글 오브젝트
    public Toggle vGuestToggle;
    public Toggle vPlatformToggle;
    public GameObject vRestoreObj;
    public GameObject vGDPRObj;
    public GameObject vLogoutObj;
    public ScrollRect vScrollRect;

    /// <summary>
    /// Created the first time the push option changes while the language is Korean, then reused.
    /// </summary>
    private PushStateInfo mPushState;


    [SerializeField] private Color32 mOffColor = new Color32(134, 113, 113, 255);
    [SerializeField] private Color32 mOnColor = new Color32(255, 255, 255, 255);

    /// <summary>
    /// Stays true until the end of LoadOptionData. OnClickCheckBoxPush returns early while it is
    /// true, so setting the push toggles during loading is not taken as a user choice.
    /// </summary>
    private bool mIsLoading = true;

    /// <summary>
    /// Initilize runs here, so the widgets and fields hold the stored values before Start pushes
    /// the volumes to SoundManager.
    /// </summary>
    void Awake()
    {
        Initilize();
    }

    void Start()
    {
        SetMusicVolume(musicVolume);
        SetVolume(masterVolume);
    }

    /// <summary>
    /// Stores the value, sends it to SoundManager and tints the icon. For example, 0 or -0.1 gives
    /// the off colour and 0.01 gives the on colour.
    /// </summary>
    public void SetVolume(float volume)
    {
        masterVolume = volume;
        SoundManager.main.SetMasterVolume(volume);

        if (volume <= 0f)
            vVol.color = mOffColor;
        else
            vVol.color = mOnColor;
    }

    public void SetMusicVolume(float volume)
    {
        musicVolume = volume;
        SoundManager.main.SetMusicVolume(volume);

        if (volume <= 0f)
            vMusic.color = mOffColor;
        else
            vMusic.color = mOnColor;
    }

    /// <summary>
    /// Any value other than 0 counts as on, so 2 turns effects on. The choice is saved at once.
    /// </summary>
    public void OnClickCheckBoxEffect(int onOff)
    {
        bool pOnOff = onOff == 0 ? false : true;

        GameManager.main.SetEffectOption(pOnOff);
        GameManager.main.SavePlay();
        UpdateToggleTextColor(vEffectToggleOn);
        UpdateToggleTextColor(vEffectToggleOff);
    }

    public void OnClickCheckBoxLight(int onOff)
    {
        bool pOnOff = onOff == 0 ? false : true;

        GameManager.main.SetLightOption(pOnOff);
        GameManager.main.SavePlay();
        UpdateToggleTextColor(vLightToggleOn);
        UpdateToggleTextColor(vLightToggleOff);
    }

    public void OnClickCheckBoxPush(int onOff)
    {
        // 초기 데이터 셋팅 시 처리하지 않음
        if (mIsLoading == true) { return; }

        // Only exactly 1 allows push, so 2 disallows it here but would turn the effect and light
        // options on.
        GameManager.main.vLocalNotificationMgr.aIsPushAllow = (onOff == 1);

        // 한국에서만 나오도록 처리
        string pLocalizingLanguage = LocalizingTable.GetLocalizingLanguage();
        // Compares the localizing language string with the name of the Korean enum value. Other
        // languages skip the info popup.
        if (pLocalizingLanguage == LocalizingLanguage.Korean.ToString())
        {
            if (mPushState == null)
            {
                // Placed under the canvas root so it shows above the options popup.
                mPushState = ObjectUtil.InstantiateComponentObject<PushStateInfo>("Prefabs0/Popup/Popup_PushStateInfo");
                ObjectUtil.SetParentCanvasRoot(mPushState.gameObject);
            }

            if (mPushState != null)
            {
                mPushState.Init(GameManager.main.vLocalNotificationMgr.aIsPushAllow);
                mPushState.StartInActiveTimer();
            }
        }

        UpdateToggleTextColor(vPushToogleOn);
        UpdateToggleTextColor(vPushToogleOff);
    }

    public void OnClickChangeLaungageList()
    {
        vLanguageActiveObj.SetActive(!vLanguageActiveObj.activeSelf);
    }

    public void OnClickUpdateVersion()
    {
        Application.OpenURL(GameConfig.get.aUpdateUrlAndroid);
    }

    /// <summary>
    /// nID is cast straight to LocalizingLanguage. LoadOptionData passes each item's loop index, so
    /// the item order must match the enum order.
    /// </summary>
    public void OnClickLaungageItem(int nID)
    {
        vLanguageActiveObj.SetActive(false);
        ChangeLanguage((LocalizingLanguage)nID);
    }

    // 게스트 클릭
    public void OnClickGuest()
    {
        Logger.LogWarning("CLICK GUEST!");
    }

    public void OnClickPlatform()
    {
        Logger.LogWarning("CLICK PLATFORM!");
    }

    public void OnClickFacebookFanPage()
    {
        Application.OpenURL(GameConfig.get.aFacebookFanPageURL);
    }

    public void OnClickSupport()
    {
        GameManager.main.vBribevelPlus.OpenCustomerCenter();
    }

    public void DoRestore()
    {
        Logger.Log("계정 복구시도.");

        if (GameManager.main.vHttpNetwork.aIsConnected == false) { return; }
    }

    public void OnClickLogOut()
    {
        Logger.Log("LogOut");

        IGamePlatformProtocol popup = GameManager.main.GetMyPlatformProtocol();
        // GameManager.LogOut runs inside the platform logout callback, whatever the response data
        // holds.
        popup.OnLogout(new GamePlatformProtocol.OnResponseDelegate(
            delegate (GamePlatformProtocol.ResponseData pResponseData)
            {
                GameManager.main.LogOut();
            })
        );
    }

    // 회원 탈퇴
    public void OnClickUnRegist()
    {
        Logger.Log("UnRegist");
        CommonPopup.MessageBox("회원 탈퇴 경고", "PopupUnRegist_Warn", UIPopupState.CANCEL ,UIPopupImageList.NONE,null,
             (UIPopupState okstate) =>
             {
                 // Started as a coroutine, and OpenUnRegistConfirmPopup waits one frame first. The
                 // confirm box therefore does not open from inside the warning box's callback.
                 StartCoroutine(OpenUnRegistConfirmPopup());
             },
             (UIPopupState cancelstate) =>
             {
                 Logger.Log("PopupUnRegist_Warn - cancel");
             }
             , null
             );
    }

    //GDPR 클릭
    public void OnClickGDPR()
    {
        GDPRPopup pGDPR = ObjectUtil.InstantiateComponentObject<GDPRPopup>("Prefabs0/Popup/Popup_GDPR");
        pGDPR.Init(GDPRPopup.GDPR_AGREE_POPUP_TYPE.OPTION);
    }

    public void ChangeLanguage(LocalizingLanguage pLocalizingLanguage)
    {
        // Picking the current language does nothing. Any other choice is saved and loading
        // restarts, so the whole game reloads in the new language.
        if (pLocalizingLanguage == LocalizingTable.get.aLanguage) { return; }

        GameManager.main.SetLocalizingLanguage(pLocalizingLanguage);
        GameManager.main.SavePlay();
        GameManager.main.RestartLoading();
    }

    #region MEMBER UNREGIST

    public IEnumerator OpenUnRegistConfirmPopup()
    {
        yield return null;

        CommonPopup.MessageBox("회원탈퇴 확인", "PopupUnRegist_Confirm",UIPopupState.CANCEL ,UIPopupImageList.NONE, null,
             (UIPopupState okstate) =>
             {
                 Logger.Log("PopupUnRegist_Confirm - ok");
                 GameManager.main.vHttpNetwork.Request_UnRegist(
                     new GameNetworkProtocol.OnResponseDelegate(
                         delegate (int pError, System.Object pResult)
                         {
                             Logger.Log(name + " : Request_UnRegist : unregist Response Delegate");

                             // Error code 0 means success and closes the app. Any other code shows
                             // the failure box one frame later.
                             if (pError == 0)
                             {
                                 //게임 종료
                                 GameManager.main.QuitApp(0);
                             }
                             else
                             {
                                 StartCoroutine(OpenUnRegistFailPopup());
                             }
                         })
                 );
             }
             ,
             (UIPopupState cancelstate) =>
             {
                 Logger.Log("PopupUnRegist_Confirm - cancel");
             }
             , null
             );
    }

    public IEnumerator OpenUnRegistFailPopup()
    {
        yield return null;

        // Both buttons quit the app, so the app closes after a failed removal too.
        CommonPopup.MessageBox("회원탈퇴 실패 경고", "PopupUnRegist_Fail",UIPopupState.OK ,UIPopupImageList.NONE, null,
             (UIPopupState okstate) =>
             {
                 //게임 종료
                 GameManager.main.QuitApp(0);
             }
             ,
             (UIPopupState cancelstate) =>
             {
                 GameManager.main.QuitApp(0);
             }
             , null
             );
    }

    #endregion

    private void Initilize()
    {
        // The fields are filled before LoadOptionData, and Start later applies the volume fields.
        musicVolume = SoundManager.main.aMusicVolume;
        masterVolume = SoundManager.main.aMasterVolume;
        effectOn = true;
        lightOn = true;
        airPlaneMode = false;

        currentLanguege = 0;

       
        vVersionText.text = Application.version;
        vLanguageActiveObj.SetActive(false);

        // The GDPR entry shows only for the EU_YES state.
        if (GameManager.main.vBribevelPlus.aGDPRState == GameBribevelPlus.GDPR_CHECK_STATE.EU_YES) { vGDPRObj.SetActive(true); }
        else { vGDPRObj.SetActive(false); }

        LoadOptionData();
    }

    private void LoadOptionData()
    {
        // 믹서 데이터 로드
        vMusicSlider.value = SoundManager.main.aMusicVolume;
        vMasterSlider.value = SoundManager.main.aMasterVolume;

        // 토글 이펙트 온
        vEffectToggleOn.isOn = GameManager.main.aIsEffectOn ? true : false;
        UpdateToggleTextColor(vEffectToggleOn);
        // 토글 이펙트 오프
        vEffectToggleOff.isOn = GameManager.main.aIsEffectOn ? false : true;
        UpdateToggleTextColor(vEffectToggleOff);

        // 토글 빛 온
        vLightToggleOn.isOn = GameManager.main.aIsLightOn ? true : false;
        UpdateToggleTextColor(vLightToggleOn);
        // 토글 빛 오프
        vLightToggleOff.isOn = GameManager.main.aIsLightOn ? false : true;
        UpdateToggleTextColor(vLightToggleOff);

        // 푸시알림 온/오프
        vPushToogleOn.isOn = (GameManager.main.vLocalNotificationMgr.aIsPushAllow == true) ? true : false;
        UpdateToggleTextColor(vPushToogleOn);
        vPushToogleOff.isOn = (GameManager.main.vLocalNotificationMgr.aIsPushAllow == true) ? false : true;
        UpdateToggleTextColor(vPushToogleOff);

        // 언어
        RectTransform pRectTransform = null;

        int pLanguageCount = LocalizingTable.cLocalizingLanguageCount;

        pRectTransform = vLanguageItemParent.GetComponent<RectTransform>();

        // The list height is 55 per language minus one row, and the anchored y is set to that
        // height. For example, 5 languages give 55 × 4 = 220.
        pRectTransform.sizeDelta = new Vector2(pRectTransform.sizeDelta.x, 55 * (pLanguageCount - 1));
        pRectTransform.anchoredPosition = new Vector2(pRectTransform.anchoredPosition.x, pRectTransform.sizeDelta.y);

        for (int i = 0; i < pLanguageCount; i++)
        {
            // Each item is parented and reset to local zero position and unit scale. An item
            // without OptionLanguageItem is still created but has no click handler.
            GameObject pLanguageObj = GameObject.Instantiate(vLanguagePrefab);

            pLanguageObj.transform.SetParent(vLanguageItemParent);
            pLanguageObj.transform.localPosition = Vector3.zero;
            pLanguageObj.transform.localScale = new Vector3(1f, 1f, 1f);

            OptionLanguageItem pLanguageItem = pLanguageObj.GetComponent<OptionLanguageItem>();

            if (pLanguageItem != null)
            {
                pLanguageItem.Initialize(OnClickLaungageItem, i);
            }
        }

        // 계정ID 표시
        vID.text = GameManager.main.aAccountGuid;

        // 버전 및 버튼 상태 출력 처리
        _UpdateVersionCheckInfo();

        // 초기 데이터 로딩 완료 (로딩시에는 처리하지 않음)
        mIsLoading = false;
    }

    private void UpdateToggleTextColor(Toggle pToggle)
    {
        // Uses the first Text found on the toggle or its children. If there is none, the toggle is
        // left as it is.
        Text pText = pToggle.GetComponentInChildren<Text>();

        if (pText == null) { return; }

        pText.color = (pToggle.isOn == false) ? mOffColor : mOnColor;
    }

    //BUTTON VERSION CONTROL
    private void _UpdateVersionCheckInfo()
    {
        // Passes true when the app is not the latest version, which shows the update button.
        ChkAccountState(!GameManager.main.vPatchMgr.IsLatestApp());
    }

    /// <summary>
    /// pIsActiveObj is always true, so true shows the update button and hides the latest button,
    /// and false does the reverse. Whatever the argument, the account toggles follow the platform
    /// type, restore is hidden and logout is shown.
    /// </summary>
    public void ChkAccountState(bool pIsEnable)
    {
        bool pIsActiveObj = true;

        // 버전 업데이트 버튼 Enable 체크
        vButtonVersionUpdate.gameObject.SetActive(pIsEnable == pIsActiveObj);
        // 버전 최신 버튼 Enable 체크
        vButtonVersionLatest.gameObject.SetActive(!pIsEnable);

        vGuestToggle.isOn = (GameManager.main.aPlatformType == GamePlatformProtocol.PLATFORM_TYPE.GUEST);
        vPlatformToggle.isOn = (GameManager.main.aPlatformType == GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK);

        vRestoreObj.SetActive(false);
        vLogoutObj.SetActive(true);
    }

}

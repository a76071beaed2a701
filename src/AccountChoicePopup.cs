/*
 * Lets the player settle an account conflict by picking one of two saved profiles shown side by
 * side. Awake reads the origin and conflicting profile summaries from the shared user data and
 * writes them into the two panels. In OnClickChoice, the Facebook panel's toggle decides which
 * account id goes with the conflict id in a single mapping request. On success the popup closes
 * and spawns an AccountCompletePopup with the chosen profile. On failure a message box appears,
 * and closing it resumes the alarm system and queues a lobby flow alarm.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccountChoicePopup : PopUpManagerObject {

    /// <summary>
    /// The Facebook panel always shows the origin profile and the guest panel the conflicting one;
    /// see Awake.
    /// </summary>
    public AccountChoicePopup.PlatformInfo vFaceBookInfo;
    public AccountChoicePopup.PlatformInfo vGuestInfo;

    public AccountCompletePopup vAccountCompletePopup;

    public bool aOnClicked { get; private set; }

    public GameUserData.GameUserConflictInfo aOriginInfo { get; private set; }
    public GameUserData.GameUserConflictInfo aConflictInfo { get; private set; }

    private void Awake()
    {
        if(!vFaceBookInfo.CheckInspector())
            Logger.LogError("vFaceBookInfo is empty - " + this);

        if(!vGuestInfo.CheckInspector())
            Logger.LogError("vGuestInfo is empty - " + this);

        if (vAccountCompletePopup == null )
            Logger.LogError("vAccountCompletePopup is empty - " + this);

        vIgnoreBackBtn = true;
        aOnClicked = false;

        aOriginInfo = GameManager.main.vUserData.aGameUserOriginInfo;
        aConflictInfo = GameManager.main.vUserData.aGameUserConflictInfo;
        
        SetData(vFaceBookInfo, aOriginInfo);
        SetData(vGuestInfo, aConflictInfo);
    }

    void Start () {
	
	}
	
	void Update () {
	
	}

    public void OnClickChoice()
    {
        // This is a one-shot guard. The flag is set before the request and is not cleared, because
        // the response always destroys this popup, so repeated taps send only one mapping request.
        if (aOnClicked)
            return;
        aOnClicked = true;

        Logger.Log("OnClickChoice() " + this);

        // With the Facebook toggle on, the current account guid and the origin profile are chosen.
        // Otherwise the conflict's own id and profile are chosen, so both ids passed to the
        // request are the conflict id.
        string originId = vFaceBookInfo.vToggle.isOn ? GameManager.main.aAccountGuid : GameManager.main.vUserData.aGameUserConflictInfo.vId;
        GameUserData.GameUserConflictInfo choiceConflictInfo = vFaceBookInfo.vToggle.isOn ? aOriginInfo : aConflictInfo;

        GamePlatformProtocol.PLATFORM_TYPE platformType = vFaceBookInfo.vToggle.isOn ? GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK : GamePlatformProtocol.PLATFORM_TYPE.GUEST;

        GameManager.main.vHttpNetwork.Request_AccountMapping(GameManager.main.vUserData.aGameUserConflictInfo.vId, originId,
            (pError, pResult) =>
            {
                Logger.Log(this.name + " : Request_AccountMapping : account mapping Response Delegate");

                // The popup closes before the branch, so both success and failure continue in a
                // new popup.
                OnClickDestroy();
                if( pError == 0 )
                {
                    AccountCompletePopup accountCompletePopup = ObjectUtil.InstantiateComponentObject<AccountCompletePopup>(this.vAccountCompletePopup);
                    accountCompletePopup.Init(platformType, choiceConflictInfo);
                }
                else
                {
                    // The same callback is passed for both button outcomes, so either way the
                    // paused alarm system resumes and an insurance-type lobby flow alarm is
                    // queued.
                    onClickCallback completeCallback = 
                        (state) =>
                        {
                            GameManager.main.vGameAlarm.ExecutePause(false);
                            GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_INSURANCE));
                        };
                    
                    CommonPopup.MessageBox("계정 연동에 실패하였습니다.", "Popup_Account_Mapping_Fail", UIPopupState.OK, UIPopupImageList.WARNING, null, completeCallback, completeCallback);
                }
            }
        );
    }
	
    public void OnToggle(bool pChanged)
    {
        Logger.Log("OnToggle() changed - " + this);

        // The two decorations are always set to opposite states, one visible and one hidden.
        vFaceBookInfo.vToggleDeco.gameObject.SetActive(pChanged);
        vGuestInfo.vToggleDeco.gameObject.SetActive(!pChanged);
    }
    
    public void SetData(PlatformInfo pPlatformInfo, GameUserData.GameUserConflictInfo pGameUserConflictInfo)
    {
        pPlatformInfo.vTextName.text = pGameUserConflictInfo.vNickname;
        pPlatformInfo.vTextChar.text = pGameUserConflictInfo.vCharCount.ToString();
        pPlatformInfo.vTextAcc.text = StringBuilderUtil.@get.GetNumberComma(pGameUserConflictInfo.vAccCount);
        pPlatformInfo.vTextDia.text = StringBuilderUtil.@get.GetNumberComma(pGameUserConflictInfo.vDiamond);
        pPlatformInfo.vTextGold.text = StringBuilderUtil.@get.GetNumberComma(pGameUserConflictInfo.vGold);
    }

    [System.Serializable]
    public class PlatformInfo
    {
        public UnityEngine.UI.Text vTextName;
        public UnityEngine.UI.Text vTextChar;
        public UnityEngine.UI.Text vTextAcc;
        public UnityEngine.UI.Text vTextDia;
        public UnityEngine.UI.Text vTextGold;
        public UnityEngine.UI.Toggle vToggle;
        public UnityEngine.UI.Image vToggleDeco;

        /// <summary>
        /// Returns false if any of the seven references is unassigned; Awake only logs that result.
        /// </summary>
        public bool CheckInspector()
        {
            if (vTextName == null|| vTextChar == null || vTextAcc == null || vTextDia == null
                || vTextGold == null || vToggle == null || vToggleDeco == null)
                return false;
            return true;
        }
    }
}

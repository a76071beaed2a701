/*
 * Drives the tutorial flow: read-only properties combine the user's tutorial clear flags, win
 * count and gold into per-step checks, and CreateTutorial instantiates the prefab of the first
 * step still pending. A prefab that carries a TutorialUIControl becomes aActiveTutorial. Many
 * public methods are step actions: each finds a scene object with FindObjectOfType, drives it,
 * then calls aActiveTutorial.PlayNextPhase, sometimes only inside a SendTutorialPacket callback.
 * OnExcuteFunction dispatches these actions by name, and a transparent full-screen overlay,
 * aClickLock, blocks clicks until it is destroyed. Bot names, jump records, seeds and character
 * IDs for tutorial matches are all selected by aTutorialWinCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TutorialManager : MonoBehaviour 
{
    private Dictionary<int, GameObject>	mTutorialPrefabDict = new Dictionary<int, GameObject>();
    
    /// <summary>
    /// The single input-blocking overlay. Null means none exists, and CreateClickLockObject checks
    /// this so that at most one is built.
    /// </summary>
    private GameObject	aClickLock;
    /// <summary>
    /// Remembered Button_Start that the treasure-box steps hide. GameObject.Find does not return
    /// inactive objects, so the reference must be kept for ClickReqTutorialBoxReward to show the
    /// button again.
    /// </summary>
    private GameObject  aButtonStart;
    /// <summary>
    /// Set once a free-gacha OK has been accepted. Nothing in this class sets it back to false, so
    /// later calls on the same instance are refused.
    /// </summary>
    private bool        mIsFreeGachaClick = false;

    /// <summary>
    /// Control of the most recently created prefab that has a TutorialUIControl. Many step methods
    /// dereference it directly, so they must run only while a tutorial prefab is active.
    /// </summary>
    public TutorialUIControl aActiveTutorial;

    /// <summary>
    /// Position that TutorialCraftSetting passes to SetTransform.
    /// </summary>
    public Vector3 vTempPosition;
    public bool vIsCraftAddPos = false;


    /// <summary>
    /// False only when the tutorial is not cleared, a LobbyMenuMatch exists and gold is below the
    /// stage's aMinBettingEntrance. For example, with 500 gold and a minimum of 1000 it is false,
    /// and CreateTutorial then shows the gold refill prefab. Without a LobbyMenuMatch it is always
    /// true.
    /// </summary>
    public bool aCanEnterTutorialChannel
    {
        get { 
            if ( GameManager.main.vUserData.IsClearTutorial() == false ) {
                LobbyMenuMatch lLobbyMatch = GameObject.FindObjectOfType<LobbyMenuMatch>();
                if ( lLobbyMatch != null ) {
                   if ( GameManager.main.vUserData.aGold < lLobbyMatch.vStage.aCurrentMapSpec.aMinBettingEntrance ) {
                        return false;
                    }
                }
            }
            return true; 
        }
    }
    public bool aIsClearTreasureBoxOpen
    {
        get { 
          // For any other win count, this step counts as done.
          if ( GameManager.main.vUserData.aTutorialWinCount == 1 ) { // 2번째 튜토리얼
              return GameManager.main.vUserData.GetTutorialClearInfo(40);
            }
            return true;
        }
    }
    /// <summary>
    /// Same rule as aIsClearTreasureBoxOpen, but it reads clear flag 50. CreateTutorial checks it
    /// only after the flag-40 step is clear.
    /// </summary>
    public bool aIsClearTreasureBoxRecvReward
    {
        get { 
            if ( GameManager.main.vUserData.aTutorialWinCount == 1 ) { // 2번째 튜토리얼
                return GameManager.main.vUserData.GetTutorialClearInfo(50);
            }
            return true;
        }
    }

    public bool aIsClearForceMatching
    {
        get {
            // Pending only while the tutorial is unfinished and flag 50 is already set.
            // CreateTutorial has no branch for this step; its prefab is created through
            // StartTutorialMatching.
            if ( GameManager.main.vUserData.IsClearTutorial() == false 
                            && GameManager.main.vUserData.GetTutorialClearInfo(50) == true) {
                return false;
            }

            return true;
        }
    }
    public bool aIsClearRecvFreeCharacter
    {
        get {
            // Applies only after the tutorial is cleared; the step stays pending while flag 90 is
            // unset.
            if ( GameManager.main.vUserData.IsClearTutorial() == true 
                && GameManager.main.vUserData.GetTutorialClearInfo(90) == false) {
                return false;
            }

            return true;
        }
    }
    public bool aIsClearFirstMaxLvGacha
    {
        get {
            // After clear, with flag 10000 unset, the step is pending only if a max-level
            // character exists. Without one it reports true, so the step waits until such a
            // character appears.
            if ( GameManager.main.vUserData.IsClearTutorial() == true 
                && GameManager.main.vUserData.GetTutorialClearInfo(10000) == false) {
                if ( GameManager.main.vUserData.HasMaxLvCharacter() ) {
                    return false;
                }
                else {
                    return true;
                }
            }

            return true;
        }        
    }
    public bool aIsClearCraft
    {
        get {
            // Same gate as aIsClearFirstMaxLvGacha, including the max-level character test, but it
            // reads flag 20000.
            if ( GameManager.main.vUserData.IsClearTutorial() == true 
                && GameManager.main.vUserData.GetTutorialClearInfo(20000) == false) {
                if ( GameManager.main.vUserData.HasMaxLvCharacter() ) {
                    return false;
                }
                else {
                    return true;
                }
            }

            return true;
        }
    }



    public bool aIsExcuteTutorial
    {
        get {
            // True as soon as any single step check reports a pending step, including the gold
            // check and the forced-matching step.
            if ( aCanEnterTutorialChannel == false 
                || aIsClearTreasureBoxOpen == false 
                || aIsClearTreasureBoxRecvReward == false
                || aIsClearForceMatching == false 
                || aIsClearRecvFreeCharacter == false
                || aIsClearFirstMaxLvGacha == false
                || aIsClearCraft == false
            ) { 
                return true;
            }

            return false;
        }
    }

    void Awake()
    {
    }

    public void CreateTutorial()
    {
        // Checks run in fixed priority and the first pending one wins, so at most one prefab is
        // created. For example, with enough gold, win count 1, flag 40 set and flag 50 unset,
        // TreasureBox2 is created. If every step is clear, nothing happens.
        if ( aCanEnterTutorialChannel == false ) {
            CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_RefillGold");
        }
        else if ( aIsClearTreasureBoxOpen == false ) { // 보물상자 오픈 튜토리얼
            CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_TreasureBox");
        }
        else if ( aIsClearTreasureBoxRecvReward == false ) { // 보물상자 보상 튜토리얼
            CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_TreasureBox2");
        }
        else if ( aIsClearRecvFreeCharacter == false ) { // 신규자 선물팝업 
            CreateTutorialPrefab("Prefabs0/Popup/Popup_FreeCharacter");
        }
        else if ( aIsClearFirstMaxLvGacha == false ) { // 첫 최고 레벨 카드 오픈 
            CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_FirstMaxLevel");
        }
        else if ( aIsClearCraft == false ) { // 첫 아이템 조합
            CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_Craft");
        }
    }

    public void LoadTutorialPrefab()
    {
        // Builds one name per tutorial ID from the spec table. For example, ID 3 gives
        // "Tutorial/Tutorial_Prefab_3" with "Prefabs0" passed as the second AssetInfo argument.
        List<int> lIDList = JumpTutorialSpecTable.get.GetAllTutorialID();

        for ( int i = 0 ; i < lIDList.Count; ++i ) {
            string lPrefebName = "Tutorial/Tutorial_Prefab_" + lIDList[i];

            AssetInfo assetInfo = new AssetInfo(lPrefebName, "Prefabs0");
        }
    }

    public void ShowJumpInfo()
    {
        StartCoroutine(WaitAutoDisappearTime());
    }

    private IEnumerator WaitAutoDisappearTime()
    {
        // aActiveTutorial is read after the 3-second wait, so if a new prefab replaces it
        // meanwhile, the new one is the one advanced.
        yield return new WaitForSeconds(3f);
        aActiveTutorial.PlayNextPhase();
    }

    public void CreateTutorialPrefab(string pPrefabPath, bool pIsMatch = false)
    {
        // Locks clicks before loading, so input stays blocked while the new prefab is set up.
        CreateClickLockObject();
        
        string lPath = pPrefabPath;
        GameObject objTutorialPrefab = Resources.Load(lPath) as GameObject;
        GameObject sceneCanvas;

        // Match prefabs go under MainCanvas_Depth0; all others go under CanvasTransRoot.
        if ( pIsMatch == true ) {
            sceneCanvas = GameObject.Find("MainCanvas_Depth0");
        }
        else {
            sceneCanvas = GameObject.Find("CanvasTransRoot");
        }
     
        GameObject instObj = ObjectUtil.AddChild(sceneCanvas, objTutorialPrefab);

        // Changes the layer of the whole instance hierarchy to 15, not just the root.
        if (pIsMatch) ObjectUtil.ChangeLayersRecursively(instObj.transform, 15);

        TutorialUIControl lControl = instObj.GetComponent<TutorialUIControl>();
        RectTransform lRT = instObj.GetComponent<RectTransform>();
        
        // Zero offsets make the rect exactly fill its anchor area, so a stretch-anchored prefab
        // covers the whole parent canvas.
        lRT.offsetMin = Vector2.zero;
        lRT.offsetMax = Vector2.zero;

        // The previous instance is not destroyed here. Without a TutorialUIControl the old control
        // stays active.
        if (lControl != null )
        {
            aActiveTutorial = lControl;
        }
    }
    
    public void CheckTutorialScene()
    {
    }

    public void CheckTutorialLobby()
    {
    }

    public void TutorialFirstJump()
    {
        // Each scene object is optional and is skipped when missing. This step does not advance
        // the phase.
        StageChargeArea lStageChargeArea = GameObject.FindObjectOfType<StageChargeArea>();
        if ( lStageChargeArea != null ) {
            lStageChargeArea.Jump();
        }

        Stage lStage = GameObject.FindObjectOfType<Stage>();
        if ( lStage != null ) {
            lStage.ChangeLayerCharacter(false);
        }
    }

    public void ResetTutorialLayer()
    {
        Stage lStage = GameObject.FindObjectOfType<Stage>();
        if ( lStage != null ) {
            lStage.ResetTutorialLayer();
        }
        
        // Advances only when the active tutorial is at phase index 2; at other phases only the
        // layer is reset.
        if ( aActiveTutorial.aNowIdx == 2 ) {
            aActiveTutorial.PlayNextPhase();
        }
    }

    public void TutorialComboCharge()
    {
        StartCoroutine(_AddComboCount());
    }

    private IEnumerator _AddComboCount()
    {
        Stage lStage = GameObject.FindObjectOfType<Stage>();
        
        if ( lStage != null ) {
            // Sends one HackCombo sync event first, then adds combo count one step at a time.
            lStage.aJumpProtocol.SyncEvent(SyncEventType.HackCombo, 0, 0);
    
            // Ten increments 0.02 s apart, so the combo rises by 10 over about 0.2 s. Without a
            // Stage nothing happens.
            for (int i = 0 ; i < 10; ++i ) {
                lStage.aControlPlayer.aJumpPlayer.UpdateComboCount(1);
                yield return new WaitForSeconds(0.02f);
            }
        }
    }


    public void TutorialRevive()
    {
        Stage lStage = GameObject.FindObjectOfType<Stage>();
        if ( lStage != null ) {
            // The v1 branch needs aUseBETutorialVersion2 == 0 and the first tutorial. The v2
            // branch needs == 1 and an uncleared tutorial. Both branches mark a temporary clear
            // ID, revive the player, release the touch lock and record the first death.
            if ( lStage.aJumpRoom.aGameMode == GameMode.Tutorial && GameManager.main.vUserData.IsFirstTutorial() && GameConfig.get.aUseBETutorialVersion2 == 0 ) { // v1 트루투  3번 맞고 회복
                GameManager.main.vUserData.SetTempClearTutorialID(TUTORIAL_ID.BE_TUTORIAL_FIRST_DIE, true);
                lStage.aControlPlayer.aJumpPlayer.OnTutorialRevive();

                lStage.aTutorialTouch = false;
                lStage.aTutorialFirstDie = true;

            }
            else if ( lStage.aJumpRoom.aGameMode == GameMode.Tutorial && !GameManager.main.vUserData.IsClearTutorial() && GameConfig.get.aUseBETutorialVersion2 == 1 ) { // v2 트루투 2번 맞고 회복
                GameManager.main.vUserData.SetTempClearTutorialID(TUTORIAL_ID.TUTORIAL_V2_BE_REVIVAL, true);
                lStage.aControlPlayer.aJumpPlayer.OnTutorialRevive();

                lStage.aTutorialTouch = false;
                lStage.aTutorialFirstDie = true;
            }
        }
        // Runs whether or not a Stage exists or either branch matched.
        aActiveTutorial.PlayNextPhase();
    }
    
    public void UnLockTouch()
    {
        Stage lStage = GameObject.FindObjectOfType<Stage>();
        if ( lStage != null ) {
            // Releases the touch and pause holds and flags control end; the phase advances only
            // when a Stage exists.
            lStage.aTutorialTouch = false;
            lStage.aTutorialPause = false;
            lStage.aControlTutorialEnd = true;

            aActiveTutorial.PlayNextPhase();
        }
    }


    public void ClickRefillTutorialGold()
    {
        // Only an error code of 0 is handled; any other result does nothing.
        GameManager.main.vHttpNetwork.Request_RefillTutorialGold((int pError, object pInfo) => {
            if ( pError == 0 ) {
                Dictionary<string, object> lResultDict = (Dictionary<string, object>)pInfo;
				// The "gold" value is converted through ToString and int.Parse, so non-integer
				// text throws inside the callback.
				int lResultGold = int.Parse(lResultDict["gold"].ToString());
                // Gold is captured before ChangeGold so the reward effect can animate from the old
                // value to the new one.
                int lStartCount = GameManager.main.vUserData.aGold;
				GameManager.main.vUserData.ChangeGold(lResultGold);
                CommonPopup.MessageBox("골드를 지급 받았습니다.", 
                                       "Popup_Tutorial_RefillGold_Msg",
                                       UIPopupState.OK, UIPopupImageList.NONE, null,
                                       new onClickCallback((UIPopupState state) => {
                                            RewardEffect.ShowRewardffect(lStartCount, lResultGold, 0, null);

                                            TopUserInfo.UpdateUserInfo();
                                            // The E_TUTORIAL_CHECK lobby flow alarm is posted only
                                            // after the message box is confirmed.
                                            GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_TUTORIAL_CHECK));
                                       }),
                                       null, null);
            }
        });
    }
    
    public void ExceptDisableMask()
    {
        // GameObject.Find only sees active objects, so an already hidden mask is left alone.
        GameObject lMask = GameObject.Find("Button_Mask");
        if ( lMask != null ) {
            lMask.SetActive(false);
        }
    }

    public void TutorialRemaching()
    {
        MatchingMgr lMaching = GameObject.FindObjectOfType<MatchingMgr>();
        if ( lMaching != null ) {
            // Returns matching to its Enter state to restart it.
            lMaching.SetState(MatchingMgr.MatchingState.Enter);
        }
    }


    public void StartTutorialMatching()
    {
        CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_ForceEnterMatch");
    }

    public void SelectTutorialCharacter()
    {
        PvpLobbyStageInfo lStateInfo = GameObject.FindObjectOfType<PvpLobbyStageInfo>();
        if ( lStateInfo != null ) {
            // The phase advances only if the stage info panel was found.
            lStateInfo.OnClickSelectCharacterButton();
            aActiveTutorial.PlayNextPhase();
        }
    }

    public void GotoMatching()
    {
        LobbyMenuMatch lMenuMatch = GameObject.FindObjectOfType<LobbyMenuMatch>();
        if ( lMenuMatch != null ) {
            lMenuMatch.StartGame();
        }
    }

    public void GotoLobby()
    {
        // The lobby loads inside the callback, so the scene changes only after SendTutorialPacket
        // invokes it.
        GameManager.main.vUserData.SendTutorialPacket(aActiveTutorial.vTutorialID, 0, delegate {
            GameManager.main.LoadLobby();
        });
    }

    public void ClickTutorialTreasureBoxBtn()
    {
        PVPLobbyMgr lMgr = GameObject.FindObjectOfType<PVPLobbyMgr>();
        if ( lMgr != null ) {
            // Both temporary clear IDs are set to false before the box is opened.
            GameManager.main.vUserData.SetTempClearTutorialID(TUTORIAL_ID.TUTORIAL_PROGRESS_EFFECT, false);
            GameManager.main.vUserData.SetTempClearTutorialID(TUTORIAL_ID.TUTORIAL_MATCH_WINCOUNT_3, false);
            lMgr.OnClickTreasureBox();
            
            // In uGUI the last sibling draws on top, so this keeps the tutorial overlay above the
            // popup just opened.
            aActiveTutorial.transform.SetAsLastSibling();
            
            // Hidden here and shown again by ClickReqTutorialBoxReward through the stored
            // aButtonStart.
            GameObject lStartButton = GameObject.Find("Button_Start");
            if ( lStartButton != null ) {
                aButtonStart = lStartButton;
                aButtonStart.SetActive(false);
            }

            aActiveTutorial.PlayNextPhase();
        }
    }

    public void ClickLastTreasureBoxBtn()
    {
        BoxRewardPopup lPopup = GameObject.FindObjectOfType<BoxRewardPopup>();
        if ( lPopup != null ) {
            lPopup.OnTutorialOpenTreasureBox();
            // Moved to the top again so the overlay stays above the reward popup.
            aActiveTutorial.transform.SetAsLastSibling();
            aActiveTutorial.PlayNextPhase();
        }
    }

    public void ClickOpenTreasureBoxBtn()
    {
        PopupOpenTreasureBox lBoxInfoPopup = GameObject.FindObjectOfType<PopupOpenTreasureBox>();
        BoxRewardPopup lBoxRewardPopup = GameObject.FindObjectOfType<BoxRewardPopup>();
        // Both popups must be present; otherwise nothing happens, not even a server request.
        if ( lBoxInfoPopup != null && lBoxRewardPopup != null ) {
            // Assumes the reward popup has at least three entries in arrButtons.
            lBoxRewardPopup.arrButtons[2].InitTutorialProgress();
            
            GameManager.main.vUserData.SendTutorialPacket(aActiveTutorial.vTutorialID, 0, delegate {
                // PlayNextPhase runs on the old control first. The CreateTutorialPrefab call that
                // follows then replaces aActiveTutorial with the TreasureBox2 control.
                aActiveTutorial.PlayNextPhase();
                lBoxInfoPopup.OnClickDestroy();
                CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_TreasureBox2");
            });
        }
    }
    
    public void ClickReqTutorialBoxReward()
    {
        // The start button is restored before the server call, so it reappears even if the
        // callback never finds the popup.
        if ( aButtonStart != null ) {
            aButtonStart.SetActive(true);
        }

        GameManager.main.vUserData.SendTutorialPacket(aActiveTutorial.vTutorialID, 0, delegate {
            BoxRewardPopup lBoxRewardPopup = GameObject.FindObjectOfType<BoxRewardPopup>();
            if ( lBoxRewardPopup != null ) {
                
                lBoxRewardPopup.Init();
                aActiveTutorial.PlayNextPhase();
            }
        });
    }

    public void ExceptTutorialTreasureBoxBtn()
    {
        BoxRewardPopup lPopup = GameObject.FindObjectOfType<BoxRewardPopup>();
        // Acts only when the reward popup is not already open.
        if ( lPopup == null ) {
            PVPLobbyMgr lMgr = GameObject.FindObjectOfType<PVPLobbyMgr>();
            if ( lMgr != null ) {
                lMgr.OnClickTreasureBox();
                aActiveTutorial.transform.SetAsLastSibling();
                // Overrides the first phase's aTouchDelay to 0.1.
                aActiveTutorial.phaseList[0].mTutorialSpec.aTouchDelay = 0.1f;

                GameObject lStartButton = GameObject.Find("Button_Start");
                if ( lStartButton != null ) {
                    aButtonStart = lStartButton;
                    aButtonStart.SetActive(false);
                }
            }
        }
    }

    public void OpenQuestPopup()
    {
        // Posts an E_ATTENDANCE_CHECK lobby flow alarm.
        GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_ATTENDANCE_CHECK));
        aActiveTutorial.PlayNextPhase();
    }

    public void OpenFreeCharacterPopup()
    {
    }

    public void GotoAccessaryTab()
    {
        // Every Accessory-type button found is triggered, and the phase advances even if none
        // exist.
        PvpButtonUnder[] lBottomButtons = GameObject.FindObjectsOfType<PvpButtonUnder>();
        foreach ( PvpButtonUnder lButton in lBottomButtons ){
            if ( lButton.vButtonType == PvpButton.PvpButtonType.Accessory ) {
                lButton.ButtonAction();
            }
        }

        aActiveTutorial.PlayNextPhase();
    }

    public void GotoGachaTab()
    {
        StartCoroutine(_GotoGachaTab());
    }

    private IEnumerator _GotoGachaTab()
    {
        LobbyMenuAccGachaCraft lGacha = GameObject.FindObjectOfType<LobbyMenuAccGachaCraft>();
        if ( lGacha != null ) {
            // Tab 0 is selected first; the tab then gets 0.2 s before its GachaList child is
            // searched.
            lGacha.OnSelectTab(0);

            yield return new WaitForSeconds(0.2f);

            Transform lGrid = lGacha.vTabContents[0].transform.Find("GachaList");
            if ( lGrid != null ) {
                // Uses the second list item and its second gacha button. GetChild(1) throws if
                // GachaList has fewer than two children.
                AccGachaListItem lItem = lGrid.GetChild(1).GetComponent<AccGachaListItem>();
                if ( lItem != null ) {
                    lItem.vGachaButtons[1].SettingTutorialMode(true);
                }
            }

            // Advances only when the gacha menu exists; missing grid or item still advances.
            aActiveTutorial.PlayNextPhase();
        }
    }
    
    public void ClickFreeGachaBtn()
    {
        AccGachaListItem lItem = GameObject.FindObjectOfType<AccGachaListItem>();
        if ( lItem != null ) {
            // Uses gacha button index 1, the same index put into tutorial mode by _GotoGachaTab,
            // and switches that mode off after the click.
            lItem.vGachaButtons[1].OnClickTutorialGacha();
            lItem.vGachaButtons[1].SettingTutorialMode(false);
            
            aActiveTutorial.PlayNextPhase();
        }
    }

    public void ClickPopupFreeGachaOK()
    {
        if (mIsFreeGachaClick)
        {
            Logger.LogError("Duplicate click!");
            return;
        }

        CostPopup lPopup = GameObject.FindObjectOfType<CostPopup>();
        if ( lPopup != null ) {
            int lCharID = 0;
            JumpCharacter lPlayerChar = GameManager.main.vUserData.aPlayerCharacter;
            // Requires a max-level player character. Otherwise the method returns before the flag
            // is set, so a later click can try again.
            if ( lPlayerChar.aIsMaxLv == true ) {
                lCharID = lPlayerChar.aCharNumber;
                Logger.Log($"select char id : {lCharID}");
            }
            else {
                Logger.LogError("not max lv");
                return;
            }

            lPopup.OnClickCancel();
            // The flag is set before the request, so repeated clicks while it is pending are
            // refused.
            mIsFreeGachaClick = true;
            
            GameManager.main.vUserData.SendTutorialPacket(aActiveTutorial.vTutorialID, lCharID, delegate{
                aActiveTutorial.PlayNextPhase();
                // The EquipAcc prefab then becomes the active tutorial.
                CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_EquipAcc");
            });
        }
    }
    public void FindTutorialItem(){
        LobbyMenuAccGachaCraft lGacha = GameObject.FindObjectOfType<LobbyMenuAccGachaCraft>();
        if ( lGacha != null ) {
            // Selects tab 1, then waits for the scroll view to appear.
            lGacha.OnSelectTab(1);

            StartCoroutine(FindAccScrollView());
        }
    }

    private IEnumerator FindAccScrollView()
    {
        // Polls every 0.2 s for up to 4 s, about 20 checks, and gives up silently if no scroll
        // view appears.
        float fMaxTime = 4f;
        float fNowTime = 0f;

        while ( true ) {
            if ( fNowTime >= fMaxTime ) {
                yield break;
            }

            AccScrollViewPanel scrollView = GameObject.FindObjectOfType<AccScrollViewPanel>();
            if ( scrollView != null ) {
                long lTargetSrl = GameManager.main.vUserData.mEquipTargetSrl;
                
                // Started on this manager, so the selection coroutine stops if this MonoBehaviour
                // is disabled or destroyed.
                StartCoroutine(scrollView.AutoEquipItemSelect(lTargetSrl));

                yield break;
            }
             
            fNowTime += 0.2f;

            yield return new WaitForSeconds(0.2f);
        }
    }

    public void ClickAccEquipButton()
    {
        AccScrollViewPanel lScrollView = GameObject.FindObjectOfType<AccScrollViewPanel>();
        if ( lScrollView != null ) {
            // DontRequireReceiver means nothing happens, with no error, if no component on the
            // scroll view defines OnClickEquip.
            lScrollView.gameObject.SendMessage ("OnClickEquip", SendMessageOptions.DontRequireReceiver);

            aActiveTutorial.PlayNextPhase();
        }


        // The Craft prefab is created even when no scroll view was found.
        GameManager.main.vTutorialMgr.CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_Craft");
    }

    public void GotoInventoryTab()
    {
        LobbyMenuAccGachaCraft lGacha = GameObject.FindObjectOfType<LobbyMenuAccGachaCraft>();
        // Opens the accessory menu through its bottom button when it is not already open, then
        // searches again.
        if ( lGacha == null ) {
            PvpButtonUnder[] lBottomButtons = GameObject.FindObjectsOfType<PvpButtonUnder>();
            foreach ( PvpButtonUnder lButton in lBottomButtons ){
                if ( lButton.vButtonType == PvpButton.PvpButtonType.Accessory ) {
                    lButton.ButtonAction();
                }
            }
        }

        lGacha = GameObject.FindObjectOfType<LobbyMenuAccGachaCraft>();
        if ( lGacha != null ) {
            lGacha.OnSelectTab(1);

            JumpCharacter lPlayerCharacter = GameManager.main.vUserData.aPlayerCharacter;
            AccCraftContentPanel lContent = GameObject.FindObjectOfType<AccCraftContentPanel>();
            if ( lContent != null ) {
                // The first filter argument is the player character spec's aIdx plus one; for
                // example, aIdx 4 gives 5.
                lContent.OnFilterChanged((lPlayerCharacter.aJumpCharacterSpec.aIdx + 1), 1, JumpAccSpec.Grade.Num, 0, JumpAccOptionCondition.ConditionType.Num);
                
                AccScrollViewPanel scrollView = GameObject.FindObjectOfType<AccScrollViewPanel>();
                if ( scrollView != null ) {
                    StartCoroutine(scrollView.AutoCraftItemSelect());
                }
            }
        }
    }

    public void TutorialCraftSetting()
    {
        // Advances first, then blocks clicks and moves the overlay to vTempPosition for 1.5 s.
        aActiveTutorial.PlayNextPhase();
        CreateClickLockObject();
        SetTransform(vTempPosition);
        StartCoroutine(_DelayDestroyClickLockObject(1.5f));
    }

    private IEnumerator _DelayDestroyClickLockObject(float pTime)
    {
        yield return new WaitForSeconds(pTime);
        // DestroyClickLockObject checks for null, so if EndTutorial removed the lock during the
        // wait, this does nothing.
        DestroyClickLockObject();
    }




    public void ClickCraftButton()
    {
        AccScrollViewPanel scrollView = GameObject.FindObjectOfType<AccScrollViewPanel>();
        if ( scrollView != null ) {
            scrollView.OnClickCraft();
        }

        // The overlay moves to the top and the phase advances even without a scroll view.
        aActiveTutorial.transform.SetAsLastSibling();
        aActiveTutorial.PlayNextPhase();
    }
    
    public void ClickPopupCraftButton()
    {
        AccCraftDismantlePopup popup = GameObject.FindObjectOfType<AccCraftDismantlePopup>();
        // Nothing happens unless the craft/dismantle popup exists.
        if ( popup != null ) {
            popup.OnClickCraft();
            aActiveTutorial.transform.SetAsLastSibling();
            aActiveTutorial.PlayNextPhase();
        }
    }

    public void ClickReqTutorialCraft()
    {
        PayPopup lPayPopup = GameObject.FindObjectOfType<PayPopup>();
        if ( lPayPopup != null ) {
            lPayPopup.OnClickDestroy();
            
            AccCraftDismantlePopup lPopup = GameObject.FindObjectOfType<AccCraftDismantlePopup>();
            // A craft spec ID of 0 sends no request, and the phase is not advanced.
            int lCraftID = lPopup.GetCraftSpecID();
            if ( lCraftID != 0 ) {
                GameManager.main.vUserData.SendTutorialPacket(aActiveTutorial.vTutorialID, lCraftID, delegate{
                    // Dismantle guidance starts 4 s after the server callback, through
                    // ShowDismantleTutorial.
                    StartCoroutine(ShowDismantleTutorial());
                });
            }
        }
    }

    private IEnumerator ShowDismantleTutorial()
    {
        yield return new WaitForSeconds(4f);
        CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_Craft2");
    }




    /// v2 튜토리얼
    public void ActiveSkill()
    {
        Stage lStage = GameObject.FindObjectOfType<Stage>();
        if ( lStage != null ) {
            // Releases the touch and pause holds before triggering the tutorial skill.
            lStage.aTutorialTouch = false;
            lStage.aTutorialPause = false;
            lStage.aControlTutorialEnd = true;

            GameManager.main.vUserData.SetTempClearTutorialID(TUTORIAL_ID.TUTORIAL_V2_BE_FIRST_USE_SKILL, true);

            lStage.aControlPlayer.aJumpPlayer.OnActiveTutorialSkill();

            aActiveTutorial.PlayNextPhase();
        }
    }

    public void CloseComboFailInfo()
    {
        Stage lStage = GameObject.FindObjectOfType<Stage>();
        if ( lStage != null ) {
            // Marks the combo-10-fail temporary clear ID and releases only the touch hold.
            GameManager.main.vUserData.SetTempClearTutorialID(TUTORIAL_ID.TUTORIAL_V2_BE_COMBO_10_FAIL, true);
            lStage.aTutorialTouch = false;

            aActiveTutorial.PlayNextPhase();
        }
    }


    public void RestoreAnimator()
    {
        Stage lStage = GameObject.FindObjectOfType<Stage>();
        if ( lStage != null ) {
            Animator lAnimator = lStage.vUi.vOppPlayerBottomRight.GetComponent<Animator>();
            if ( lAnimator != null ) {
                // Speed 1 returns the opponent's animator to normal playback before its die
                // animation resumes.
                lAnimator.speed = 1f;
                lStage.vUi.ResumeBotDieAnimator();
            }
        }

        // Advances even when no Stage or Animator was found.
        aActiveTutorial.PlayNextPhase();
    }
    
    /// END v2


    public void OnExcuteFunction(string pFunctionName)
    {
        // SendMessage calls every method with this name on all components of this GameObject,
        // private ones included. A misspelled name silently does nothing. For example,
        // "ClickCraftButton" runs ClickCraftButton.
        gameObject.SendMessage(pFunctionName, SendMessageOptions.DontRequireReceiver);
    }

    public void CreateClickLockObject()
    {
        if ( aClickLock == null ) {
	        // Without a CanvasTransRoot in the scene, no lock is made and aClickLock stays null.
	        GameObject sceneCanvas = GameObject.Find("CanvasTransRoot");
	        if ( sceneCanvas != null ) {

	            aClickLock = ObjectUtil.AddChild(sceneCanvas, new GameObject("aClickLock"));
	            aClickLock.AddComponent<CanvasGroup>();

	            Image lImage = aClickLock.AddComponent<Image>();
	            // Fully transparent, but raycastTarget stays on, so the image still catches clicks
	            // meant for the UI underneath.
	            lImage.color = new Color32(0x00, 0x00, 0x00, 0x00);
	            lImage.raycastTarget = true;

	            RectTransform lRectTransform = aClickLock.GetComponent<RectTransform>();
	            if ( lRectTransform != null ) {
	                // 5000 by 5000 units so the lock covers the screen around its anchor at common
	                // resolutions.
	                lRectTransform.sizeDelta = new Vector2(5000f, 5000f);
	            }
	        }
		}
    }
    
    public void DestroyClickLockObject()
    {
        if ( aClickLock != null ) {
            DestroyObject(aClickLock.gameObject);
            // Clearing the field lets the next CreateClickLockObject build a fresh overlay.
            aClickLock = null;
        }
    }

    public void EndTutorial(int pTutorialID = 0)
    {
        // Removes both the click lock and the active prefab, leaving no active tutorial.
        DestroyClickLockObject();

        if ( aActiveTutorial != null ) {
            GameObject.DestroyObject(aActiveTutorial.gameObject);
            aActiveTutorial = null;

        }
    }

    public void SetTutorialBotCharID(int pBotCharID)
    {
        // Stored in PlayerPrefs under "Tutorial_Match_BotCharID", so the value persists across
        // sessions.
        PlayerPrefs.SetInt("Tutorial_Match_BotCharID", pBotCharID);
    }
    
    public string GetTutorialBotInfo_Name(int pAddIdx = 0)
    {
        string[] lNameArr = { "COM Verdandi", "COM Parcivale", "COM Aria" };

        // The index is the win count plus pAddIdx, capped at the last entry. For example, win
        // count 2 with pAddIdx 1 gives 3, which is capped to 2, the third name.
        int lResultIdx = GameManager.main.vUserData.aTutorialWinCount + pAddIdx;
        lResultIdx = Mathf.Min((lNameArr.Length - 1), lResultIdx);
        return lNameArr[lResultIdx];
    }

    public string GetTutorialBotInfo_JumpRecord()
    {
        // The v1 first tutorial uses a single fixed record.
        if(GameConfig.get.aUseBETutorialVersion2 == 0 && GameManager.main.vUserData.IsFirstTutorial() == true)
        {
            string[] lJumpRecord = { "2864,3552,4640,5456,7104,8240,9504,10448,11440,12080,14704,16544,17504,18496,19472,20224,20992,21792,22656,23312,24128,29648,30976,31760," };
            return lJumpRecord[0];
        }else
        {
            string[] lJumpRecord =
            {
                "720,3168,8544,8592,8608,8704,8864,10544,12496,14608,15536,16368,17040,18304,18896,23296,25520,29344,30672,32592,37904,40016,41600,",
                "592,1936,3808,5392,5424,7168,12656,14672,17872,19088,20448,21440,22544,23424,25040,29968,31408,31440,32656,33904,36512,37616,",
                "304,880,1696,2960,5104,6640,7936,11200,13296,14736,18192,19072,19232,20208,22800,25216,27072,28096,29136,30064,30832,31488,32672,34128,35168,36880,37616,38288,39104,45840,"
            };

            // Not capped, so only win counts 0 to 2 index a record.
            return lJumpRecord[GameManager.main.vUserData.aTutorialWinCount];
        }
    }

    public int GetTutorialRandomSeed()
    {
        if(GameConfig.get.aUseBETutorialVersion2 == 0 && GameManager.main.vUserData.IsFirstTutorial() == true)
        {
            // Fixed seed for the v1 first tutorial.
            return 355;
        }else
        {
            int[] lRandomSeed = { 532, 532, 532 };
            // Same seed for each win count; valid for win counts 0 to 2.
            return lRandomSeed[GameManager.main.vUserData.aTutorialWinCount];
        }
    }

    public JumpCharacter GetTutorialBotInfo_Character()
    {
        // Builds the bot character from the spec for the current win count's ID, with no offset.
        return JumpCharacter.NewIntance(JumpCharacterSpecTable.get.FindSpec(GetTutorialBotInfo_CharacterID(0)));
    }
    public int GetTutorialBotInfo_CharacterID(int pAddIdx = 0)
    {
        int[] lCharIDArr = { 2001, 4001, 3001};
        
        int lResultIdx = GameManager.main.vUserData.aTutorialWinCount + pAddIdx;
        // Capped like the name lookup; for example, win count 1 gives 4001, and any count above 2
        // gives 3001.
        lResultIdx = Mathf.Min((lCharIDArr.Length - 1), lResultIdx);
        return lCharIDArr[lResultIdx] ;
    }

    public void SetTransform(Vector3 pPos)
    {
        // Does nothing when no tutorial is active.
        if ( aActiveTutorial != null ) {
            aActiveTutorial.SetTransform(pPos);
        }
    }

    public int GetTutorialV2ClearID()
    {
        
        // Maps win counts 0, 1 and 2 to IDs 15, 16 and 17; any other count returns 0.
        if ( GameManager.main.vUserData.aTutorialWinCount == 0 ) return 15;
        if ( GameManager.main.vUserData.aTutorialWinCount == 1 ) return 16;
        if ( GameManager.main.vUserData.aTutorialWinCount == 2 ) return 17;
        
        return 0;
    }
}

/*
 * Builds the lobby's stage list and steps through it. After the tutorial is cleared it creates one
 * StageModelRoot and one PvpLobbyStageInfo portrait per map spec from table index 1 onward;
 * otherwise it creates a single portrait for map 0. aCurrentStageIndex points into
 * vContents.stagePortraits, and changes go through StageSwitch, which saves the map to user data,
 * refreshes quest info and model transforms, toggles the arrows and moves the
 * HorizontalScrollSnap. Init rebuilds the lists that the other methods index, so it must run
 * before any stepping. The class also registers with the game alarm system and forwards
 * button-enable alarms to every portrait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class LobbyMenuStage : MonoBehaviour, IGameAlarmExecutor
{
    #region ENABLE_ALARM_METHOD
    /// <summary>
    /// ExecuteAlarm applies only alarms whose enable type equals this value.
    /// </summary>
    public ButtonEnableAlarm.E_ENABLE_TYPE vEnableType;
    public GameAlarm.ALARM_TYPE         aAlarmType
    {
        get     {   return GameAlarm.ALARM_TYPE.Button_Enable;  }
    }

    /// <summary>
    /// Both flags stay false until RegistAlarm sets them.
    /// </summary>
    public bool                     aEnabled
    {
        get     {   return mExecuteEnabled; }
    }

    public bool                     aCanExecute
    {
        get     {   return mCanExecute; }
    }

    private bool    mExecuteEnabled = false;
    private bool    mCanExecute     = false;
    #endregion ENABLE_ALARM_METHOD

    #region RECV_IGAME_ALARM_METHOD
    /// <summary>
    /// Expects a ButtonEnableAlarm. When the types match, its enabled flag goes to every portrait
    /// in the list at that moment.
    /// </summary>
    public void         ExecuteAlarm(IGameAlarmData pGameAlarmData)
    {
        ButtonEnableAlarm   info    =   pGameAlarmData as ButtonEnableAlarm;

        Logger.Log("ExecuteAlarm button enable alarm - " + info.aEnableType + " -  - enable - " + info.aEnabled + " - " + this);
        
        if (info.aEnableType == vEnableType)
        {
            for (int i = 0; i < vContents.stagePortraits.Count; ++i)
                vContents.stagePortraits[i].SetAlarmEnabled(info.aEnabled);
        }
    }
    #endregion RECV_IGAME_ALARM_METHOD

    #region RECV_IGAME_ALARM_METHOD

    public void RegistAlarm()
    {
        Logger.Log("RegistAlarm -" + this);
        mExecuteEnabled =   true;
        mCanExecute     =   true;

        GameManager.main.vGameAlarm.RegistExecutor(this);
    }

    #endregion RECV_IGAME_ALARM_METHOD



    [System.Serializable]
    public class LobbyMenuStageContents
    {
        public PvpLobbyStageInfo StagePrefab;

        public GameObject buttonStageNext;
        public GameObject buttonStagePre;
        
        public GameObject stagePortraitRootPreLast;
        public GameObject stagePortraitRootPre;
        public GameObject stagePortraitRoot;
        public GameObject stagePortraitRootNext;
        public GameObject stagePortraitRootNextLast;
        
        public List<PvpLobbyStageInfo> stagePortraits;
    }

    public LobbyMenuStageContents vContents;

    public HorizontalScrollSnap horizontalScrollSnap;
    public GameObject modelRoot;
    public GameObject stageModelRoot;
    public GameObject iconRoot;
    public List<StageModelRoot> modelRootList;

    /// <summary>
    /// Last stage index for which quest info was refreshed; StageSwitch compares against it to skip
    /// repeat refreshes.
    /// </summary>
    private int preMapIndex = 0;

    public int aCurrentStageIndex
    {
        get;
        private set;
    }

    public int aStageCount
    {
        get
        {
            return vContents.stagePortraits.Count;
        }
    }

    public JumpMapSpec      aCurrentMapSpec
    {
        get
        {
            // Reads the portrait at the current index, so the list must be filled and the index in
            // range.
            return vContents.stagePortraits[aCurrentStageIndex].GetMapSpec();
        }
    }

    void GenerateStagePortrait()
    {
        // Table index 0 is skipped, since _CreateTutorialStage uses that map, so portrait i holds
        // spec i+1. Example: aSpecCount 5 gives four portraits for specs 1 to 4, and modelRootList
        // index i matches portrait i.
        for (int i = 0;i < JumpMapSpecTable.get.aSpecCount - 1;i++)
        {
            JumpMapSpec _JumpMapSpec = JumpMapSpecTable.get.GetSpecByIdx(i + 1);

            GameObject _Model = GameObject.Instantiate(stageModelRoot);
            _Model.transform.SetParent(modelRoot.transform);
            _Model.transform.localScale = Vector3.one;
            _Model.transform.localPosition = Vector3.zero;
            _Model.transform.rotation = Quaternion.Euler(Vector3.zero);
            StageModelRoot _StageRoot = _Model.GetComponent<StageModelRoot>();

            // index lets StageModelRoot compare itself with the current stage; bridgeRoot is where
            // UpdateTransform reparents its rect.
            _StageRoot.index = i;
            _StageRoot.bridgeRoot = iconRoot;
            
            modelRootList.Add(_StageRoot);

            PvpLobbyStageInfo _StagePortrait = ObjectUtil.InstantiateComponentObject<PvpLobbyStageInfo>(vContents.StagePrefab, _StageRoot.transformRoot.transform);
            
            _StagePortrait.SetStageInfo(_JumpMapSpec);
            _StagePortrait.transform.localPosition = Vector3.zero;


            Spawner.sSpawnObject(_JumpMapSpec.aLobbyStageKey, _StagePortrait.transform);

            vContents.stagePortraits.Add(_StagePortrait);

            _StageRoot.pvpLobbyStageInfo = _StagePortrait;
            
        }
        // Runs after every portrait exists, since it scrolls to the chosen index.
        SetStartStage();
    }

    /// <summary>
    /// Chooses the start map. An open-channel map wins; otherwise the saved map is kept unless the
    /// player's gold is below its aMinBettingEntrance. The open-channel value is cleared at the
    /// end, so it applies only once.
    /// </summary>
    public void SetStartStage()
    {
        JumpMapSpec jumpMapSpec = null;
        if (GameManager.main.vUserData.aPlayerJumpMapOpenChannelSpec != null)
        {
            GameManager.main.vUserData.SetPlayerJumpMap(GameManager.main.vUserData.aPlayerJumpMapOpenChannelSpec);
        }
        else
        {

            jumpMapSpec = GameManager.main.vUserData.aPlayerJumpMapSpec;

            if (jumpMapSpec != null)
            {
                if (GameManager.main.vUserData.aGold < jumpMapSpec.aMinBettingEntrance)
                {
                    //row로 바꾸기
                    GameManager.main.vUserData.SetPlayerJumpMap(JumpMapSpecTable.get.GetSpecByIdx(1));
                    // Searches from the highest built stage down to spec 1 for the first entry the
                    // gold can pay. Example: four stages with entrances 100, 300, 1000 and 2000
                    // and 500 gold check 4, then 3, then pick spec 2. If none fit, the spec 1 set
                    // just above stays.
                    for (int i = modelRootList.Count; i > 0; --i)
                    {
                        JumpMapSpec map = JumpMapSpecTable.get.GetSpecByIdx(i);

                        if (GameManager.main.vUserData.aGold >= map.aMinBettingEntrance)
                        {
                            GameManager.main.vUserData.SetPlayerJumpMap(map);
                            break;
                        }
                    }
                }
            }

        }
        #region ### A. 1. (HorizontalScrollSnap.GoToScreenClick(int pScrreen) SHOULD BE CALLED.)

        jumpMapSpec = GameManager.main.vUserData.aPlayerJumpMapSpec;

        // Subtracting one undoes the i+1 offset used when building the portraits; the result is
        // clamped at 0.
        if (jumpMapSpec != null)
            aCurrentStageIndex = Mathf.Max(0, jumpMapSpec.aIdx - 1);
        else
            aCurrentStageIndex = 0;

        GotoScreen();

        #endregion       
        
        GameManager.main.vUserData.SetPlayerJumpMapOpenChannel(null);
    }

    /// <summary>
    /// Places the map 0 portrait straight under stagePortraitRoot without a StageModelRoot, so
    /// modelRootList stays empty on this path.
    /// </summary>
    void _CreateTutorialStage()
    {
        JumpMapSpec jumpMapSpec = JumpMapSpecTable.get.GetSpecByIdx(0);
        if (jumpMapSpec == null)
        {
            Logger.LogError("_CreateStage JumpMapSpec is Null!");
            return;
        }

        GameObject stageRoot = null;

        aCurrentStageIndex   = 0;

        stageRoot = vContents.stagePortraitRoot;

        PvpLobbyStageInfo jumpSkillSlot = ObjectUtil.InstantiateComponentObject<PvpLobbyStageInfo>(vContents.StagePrefab, stageRoot.transform);

        jumpSkillSlot.SetStageInfo(jumpMapSpec);
        Spawner.sSpawnObject(jumpMapSpec.aLobbyStageKey, jumpSkillSlot.transform);

        vContents.stagePortraits.Add(jumpSkillSlot);
    }

    /// <summary>
    /// Absolute index from the scroll snap. StageSwitch makes no scroll call for it, because the
    /// drag has already moved the snap.
    /// </summary>
    public void DragSwitching(int pValue)
    {
        StageSwitch(pValue, true);
    }

    public void RefreshStageInfo()
    {
        for (int i = 0; i < modelRootList.Count; i++)
        {
            JumpMapSpec _JumpMapSpec = JumpMapSpecTable.get.GetSpecByIdx(i + 1);

            modelRootList[i].pvpLobbyStageInfo.SetStageInfo(_JumpMapSpec);
            modelRootList[i].UpdateQuestInfo(aCurrentStageIndex);
        }

        CheckStageButtonOnOff();
    }

    /// <summary>
    /// Relative step from the arrow buttons, ignored while a drag is in progress.
    /// </summary>
    public void SwitchStage(int pValue)
    {
        bool isMove = horizontalScrollSnap.isInputDrag;

        if (isMove == false)
        {
            StageSwitch(pValue, false);
        }
    }

    public void StopMove()
    {
        horizontalScrollSnap.isInputDrag = false;
    }

    public void GotoScreen()
    {
        horizontalScrollSnap.GoToScreenClick(aCurrentStageIndex);
    }

    /// <summary>
    /// Example with four stages: at index 3, a button step of +1 gives 4, which is clamped to 3; a
    /// drag to 2 sets 2 directly. Landing on index 1 or the last index clears the scroll snap's
    /// drag flag.
    /// </summary>
    public void StageSwitch(int pValue, bool isDrag)
    {

        if (isDrag)
            aCurrentStageIndex = pValue;
        else
            aCurrentStageIndex += pValue;

        if(aCurrentStageIndex < 0)
            aCurrentStageIndex = Mathf.Max(aCurrentStageIndex, 0);
        else
            aCurrentStageIndex = Mathf.Min(aCurrentStageIndex, aStageCount - 1);

        if (aCurrentStageIndex == 1 || aCurrentStageIndex == aStageCount - 1)
        {
            horizontalScrollSnap.isInputDrag = false;
        }

        JumpMapSpec jumpMapSpec = vContents.stagePortraits[aCurrentStageIndex].GetMapSpec();

        if (jumpMapSpec == null)
        {
            Logger.LogError("PVPLobbyMgr : SwitchStage : JumpMapSpec : Not Found");
        }

        GameManager.main.vUserData.SetPlayerJumpMap(jumpMapSpec);

        // Quest info is refreshed only when the index actually changed; the transforms below are
        // updated on every call.
        if(preMapIndex != aCurrentStageIndex)
        {
            for (int i = 0; i < modelRootList.Count; i++)
            {
                modelRootList[i].UpdateQuestInfo(aCurrentStageIndex);
            }

            preMapIndex = aCurrentStageIndex;
        }


        for (int i = 0; i < modelRootList.Count; i++)
        {
            modelRootList[i].UpdateTransform(aCurrentStageIndex);
        }

        CheckStageButtonOnOff();

        // Button steps scroll the snap to the new index; drags have already put it there.
        if(isDrag != true)
            horizontalScrollSnap.GoToScreenClick(aCurrentStageIndex);
    }

    /// <summary>
    /// Same five-slot layout as the character icons. The current portrait goes in
    /// stagePortraitRoot, up to two neighbours on each side go in the Pre and Next roots, and all
    /// others are hidden.
    /// </summary>
    void SetMoveStagePortrait()
    {
        for (int i = 0; i < aStageCount; i++)
        {
            if (aCurrentStageIndex == i)
            {
                vContents.stagePortraits[i].Move(vContents.stagePortraitRoot, true);
            }
            else if (aCurrentStageIndex - 1 == i)
            {
                if (vContents.stagePortraits[i].isActiveAndEnabled == false)
                    vContents.stagePortraits[i].gameObject.SetActive(true);

                vContents.stagePortraits[i].Move(vContents.stagePortraitRootPre, false);
            }
            else if (aCurrentStageIndex + 1 == i)
            {
                if (vContents.stagePortraits[i].isActiveAndEnabled == false)
                    vContents.stagePortraits[i].gameObject.SetActive(true);

                vContents.stagePortraits[i].Move(vContents.stagePortraitRootNext, false);
            }
            else if (aCurrentStageIndex - 2 == i)
            {
                if (vContents.stagePortraits[i].isActiveAndEnabled == false)
                    vContents.stagePortraits[i].gameObject.SetActive(true);

                vContents.stagePortraits[i].Move(vContents.stagePortraitRootPreLast, false);
            }
            else if (aCurrentStageIndex + 2 == i)
            {
                if (vContents.stagePortraits[i].isActiveAndEnabled == false)
                    vContents.stagePortraits[i].gameObject.SetActive(true);

                vContents.stagePortraits[i].Move(vContents.stagePortraitRootNextLast, false);
            }
            else
            {
                vContents.stagePortraits[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The first index hides the previous arrow, the last index hides the next arrow, and any index
    /// between shows both.
    /// </summary>
    void CheckStageButtonOnOff()
    {
        if (aCurrentStageIndex == 0)
        {
            vContents.buttonStageNext.SetActive(true);
            vContents.buttonStagePre.SetActive(false);
        }
        else if (aCurrentStageIndex == aStageCount - 1)
        {
            vContents.buttonStageNext.SetActive(false);
            vContents.buttonStagePre.SetActive(true);
        }
        else
        {
            vContents.buttonStageNext.SetActive(true);
            vContents.buttonStagePre.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys the existing portraits and model roots and resets the snap to screen 0 before
    /// rebuilding, so repeated calls do not stack duplicates.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < vContents.stagePortraits.Count; i++)
        {
            DestroyObject(vContents.stagePortraits[i].gameObject);
        }

        horizontalScrollSnap.StartingScreen = 0;
        horizontalScrollSnap.UpdateLayout();

        vContents.stagePortraits.Clear();

        for (int i = 0; i < modelRootList.Count; i++)
        {
            DestroyObject(modelRootList[i].gameObject);
        }

        modelRootList.Clear();

        //튜토리얼을 끝냈을 경우에만 스테이지 만드는 형식으로
        if (GameManager.main.vUserData.IsClearTutorial() && GameManager.main.vUserData.GetTutorialClearInfo(90))
        {
            // The full list is built only when the tutorial is cleared and
            // GetTutorialClearInfo(90) is also true.
            CheckStageButtonOnOff();
            GenerateStagePortrait();

            // A zero step reapplies the index chosen by SetStartStage: it clamps it, saves the
            // map, updates the transforms and scrolls there.
            StageSwitch(0, false);

           preMapIndex = aCurrentStageIndex;
                            
            horizontalScrollSnap.StartingScreen = aCurrentStageIndex;
            horizontalScrollSnap.UpdateLayout();

            for (int i = 0; i < modelRootList.Count; i++)
            {
                modelRootList[i].UpdateQuestInfo(aCurrentStageIndex);
            }

            // Passes disabled for E_POPUP_FLOW, so the portraits are disabled only when
            // vEnableType is E_POPUP_FLOW; registration follows.
            ExecuteAlarm(ButtonEnableAlarm.NewInstance(ButtonEnableAlarm.E_ENABLE_TYPE.E_POPUP_FLOW, false));

            RegistAlarm();
        }
        else
        {
            // Before that point only map 0 is shown, and both arrows are hidden.
            _CreateTutorialStage();
            vContents.buttonStageNext.SetActive(false);
            vContents.buttonStagePre.SetActive(false);
        }
    }

    /// <summary>
    /// After a 0.1-second wait, sets the snap's start screen and puts each model root in its static
    /// pose for the current stage. It then scrolls there.
    /// </summary>
    IEnumerator ScrollSetting()
    {
        yield return new WaitForSeconds(0.1f);
        horizontalScrollSnap.StartingScreen = aCurrentStageIndex;
        horizontalScrollSnap.UpdateLayout();

        for (int i = 0; i < modelRootList.Count; i++)
        {
            modelRootList[i].InitailizeTransform(aCurrentStageIndex);
        }

        GotoScreen();
    }

    #region### A.0. Init -> AllMapScrolling [ '17-11-08  Init 함수를 재활용하기 위한 함수
    public void AllMapScrolling()
    {
        StartCoroutine(_AllMapScrolling());
    }
    /// <summary>
    /// Rebuilds through Init, scrolls to the current stage, and shows the tutorial-end prefab 0.2
    /// seconds later.
    /// </summary>
    IEnumerator _AllMapScrolling()
    {
        Init();
        GotoScreen();
        yield return new WaitForSeconds(0.2f);
        GameManager.main.vTutorialMgr.CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_TutorialEnd", false);
    }
    #endregion
}

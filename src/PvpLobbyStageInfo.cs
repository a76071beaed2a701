/*
 * Shows one PvP stage card and handles its quest reward and start button. SetStageInfo must run
 * first: it stores the map spec and the channel (map number minus one), fills the quest, unlocked
 * and locked panels, and shows the unlocked or the locked detail depending on the channel's vOpen.
 * After that, Update checks every frame, for open channels, whether the user's gold covers the
 * entry fee and enables or greys out the start button. Clicking a claimable quest sends a reward
 * request. On success, _ShowResetAnim adds the reward locally, turns off the step pips one by one
 * and reloads the quest. aReceived blocks a second request until this finishes, and aAlarmEnabled
 * gates both click handlers. Move reparents the card and slides it to the new parent's origin.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using static GameNetworkProtocol;

public class PvpLobbyStageInfo : MonoBehaviour
{
    [System.Serializable]
    public class StageQuestInfo
    {
        public GameObject vGO;

        /// <summary>
        /// Progress pips; the first aCurrentCount of them are lit.
        /// </summary>
        public GameObject[] vSteps;

        public GameObject vPopupDoing;

        public GameObject vPopupReceiveReward; // 클릭 시

        public UGUITweenColor vUGUITweenColor;

        public Text vRewardAmount;

        public Image vRewardDecoBg;

        /// <summary>
        /// Seconds that the in-progress popup stays visible in _ShowQuestPopup.
        /// </summary>
        public float vPopupDelayTime;

        /// <summary>
        /// Both quest properties are filled by SetQuestInfo and read by the outer class's quest
        /// handlers.
        /// </summary>
        public GameUserData.GameUserQuest aUserQuest { get; internal set; }
        public JumpQuestSpec aQuestSpec { get; internal set; }

        /// <summary>
        /// Hidden when the map has no main quest or while a daily quest is active. When the user
        /// has no entry for the quest, vGO is hidden as well.
        /// </summary>
        public void SetQuestInfo(int pMapId)
        {
            // The tween and decoration colour are reset on every call, before any early return.
            vUGUITweenColor.gameObject.SetActive(false);
            vRewardDecoBg.color = new Color32(255,255,255,255);
            aQuestSpec = CSVTableSingleton<JumpQuestSpecTable>.get.GetMainQuestByMap(pMapId);
            if (aQuestSpec == null || GameManager.main.vUserData.GetCurrentDailyQuest() != null)
            {
                vGO.SetActive(false);
                return;
            }
            aUserQuest = GameManager.main.vUserData.GetQuest(aQuestSpec.aId);
            if(aUserQuest != null)
            {
                vGO.SetActive(true);
                for(int i = 0; i < vSteps.Length; i++)
                {
                    // Step i is lit when i is below the current count. With a count of 2 and four
                    // steps, the first two are shown.
                    vSteps[i].SetActive(i < aUserQuest.aCurrentCount);
                }
                vRewardAmount.text = StringBuilderUtil.get.GetNumberComma(aQuestSpec.aRewardValue);
            }
            else
            {
                vGO.SetActive(false);
            }
        }
    }

    [System.Serializable]
    public class StageUnlockedInfo
    {
        public LocalizingText vStageName;
        public Text cashPrizeStr;
        public Text cashPrize;
        public Text entranceFee;
        public GameObject vTexBubble;
        public Text vTaxBubbleMsg;
        public Button vStartButton;
        public Text vButtonText;
        public Outline[] vButtonOutline;
        public Shadow[] vButtonShadow;
        public GameObject vButtonEffect;
        public GameObject vButtonClickEffect;

        public GameObject vStageDetailInfo;

        /// <summary>
        /// vTaxBubbleMsg and the outline and shadow arrays are not part of this check.
        /// </summary>
        public bool CheckInspector()
        {
            if (vStageName == null || cashPrizeStr == null || cashPrize == null || entranceFee == null || vTexBubble == null ||
            vStartButton == null || vButtonText == null || vButtonEffect == null || vButtonClickEffect == null || vStageDetailInfo == null)
            {
                return false;
            }
            return true;
        }

        public void SetUnlockedInfo(JumpMapSpec pJumpMapSpec)
        {
            vStageName.aKey = pJumpMapSpec.aLabelKey;
            cashPrize.text = StringBuilderUtil.get.GetNumberComma(pJumpMapSpec.aMatchPrize);
            // The prize colour comes from the spec's RGB values, cast to bytes, with full alpha.
            // It is applied to both the amount and its label.
            Color32 lPrizeColor = new Color32((byte)pJumpMapSpec.aStagePrizeColorR, (byte)pJumpMapSpec.aStagePrizeColorG, (byte)pJumpMapSpec.aStagePrizeColorB, 255);
            cashPrize.color = lPrizeColor; // 상금
            cashPrizeStr.color = lPrizeColor; // 상금
            entranceFee.text = StringBuilderUtil.get.GetNumberComma(pJumpMapSpec.aMinBettingEntrance); // 입장 금액.
            // The tax is shown as a whole percentage string, and the bubble is hidden when it is
            // 0.
            vTaxBubbleMsg.text = string.Format("{0}%",pJumpMapSpec.aMatchTex);
            vTexBubble.SetActive(pJumpMapSpec.aMatchTex != 0); // 세금 0이면 숨김
        }
    }

    [System.Serializable]
    public class StageLockedInfo
    {
        public LocalizingText vStageName;
        public Text vTextNeedWinCount;
        public Text vRewardAmount;

        public GameObject vStageDetailInfo;

        public bool CheckInspector()
        {
            if (vStageName == null || vTextNeedWinCount == null || vRewardAmount == null || vStageDetailInfo == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// pPrevChannel must be non-null because its map spec is dereferenced at once.
        /// </summary>
        public void SetLockedInfo(JumpMapSpec pJumpMapSpec, GameUserData.GameUserChannel pPrevChannel)
        {
            
            JumpMapSpec lPrevJumpMapSpec = pPrevChannel.vJumpMapSpec;
            // The locked panel shows the name of the previous stage, the one where the wins must
            // be earned.
            vStageName.aKey = lPrevJumpMapSpec.aLabelKey;
            // The remaining wins are the open condition minus the previous channel's wins,
            // formatted into the localized text. For example, a condition of 10 with 7 wins shows
            // 3.
            vTextNeedWinCount.text = string.Format(LocalizingTable.get.GetLocalizingText("Channel_Enter_Condition_Desc"), (pJumpMapSpec.aOpenConditionValue - pPrevChannel.vWin));

            vRewardAmount.text = StringBuilderUtil.get.GetNumberComma(pJumpMapSpec.aOpenRewardValue);
        }
    }

    public TopUserInfo vTopUserInfo; // 유저 정보.
    public StageQuestInfo vQuestInfo; // 스테이지 퀘스트
    public StageUnlockedInfo vStageUnlockedInfo;
    public StageLockedInfo vStageLockedInfo;
    public float fClickEffectTime;

    /// <summary>
    /// Set true by SetStageInfo. It is false while a reward request is in flight or the reset
    /// animation runs, which blocks repeated claims.
    /// </summary>
    public bool aReceived { get; private set; }
    /// <summary>
    /// When false, both click handlers return without doing anything.
    /// </summary>
    public bool aAlarmEnabled { get; private set; }

    JumpMapSpec aJumpMapSpec;
    GameUserData.GameUserChannel aChannel;

    /// <summary>
    /// Without channel data, the unlocked detail is returned. Otherwise a vOpen below 1 selects the
    /// locked detail.
    /// </summary>
    public GameObject aStageDetailInfo
    {
        get
        {
            if (aChannel == null)
            {
                return vStageUnlockedInfo.vStageDetailInfo;
            }
            return aChannel.vOpen < 1
                ? vStageLockedInfo.vStageDetailInfo : vStageUnlockedInfo.vStageDetailInfo;
        }
    }

    public ButtonEnableAlarm.E_ENABLE_TYPE vEnableType;

    /// <summary>
    /// Searches the scene on every read.
    /// </summary>
    private LobbyMenuMatch aLobbyStage { get { return FindObjectOfType<LobbyMenuMatch>(); } }

    void Awake()
    {
        aAlarmEnabled = true;
        // The outline and shadow arrays are rebuilt at runtime from the button text's components,
        // replacing any inspector values.
        vStageUnlockedInfo.vButtonOutline = vStageUnlockedInfo.vButtonText.GetComponents<Outline>();
        vStageUnlockedInfo.vButtonShadow = vStageUnlockedInfo.vButtonText.GetComponents<Shadow>();
        // A failed check only logs; Awake carries on either way.
        if (vStageUnlockedInfo.CheckInspector() == false)
        {
            Logger.LogError("vStageUnlockedInfo is empty - " + this);
        }
        if (vStageLockedInfo.CheckInspector() == false)
        {
            Logger.LogError("vStageLockedInfo is empty - " + this);
        }
    }


    void Start()
    {

    }

    void Update()
    {
        // aChannel is read every frame, so it must already be set by SetStageInfo.
        if (this.aChannel.vOpen >= 1)
        {
            _CheckCanEnterStage();
        }
    }

    void OnDestroy()
    {

    }
    public void SetAlarmEnabled(bool pEnabled)
    {
        aAlarmEnabled = pEnabled;
    }

    public void SetStageInfo(JumpMapSpec pJumpMapSpec)
    {
        // Re-arms reward claiming whenever the card is filled.
        aReceived = true;
        aJumpMapSpec = pJumpMapSpec;

        vQuestInfo.SetQuestInfo(aJumpMapSpec.aSpecNo);

        // 유저의 정보 넣어주기.

        vTopUserInfo = GameObject.FindObjectOfType<TopUserInfo>();

        // 해당 스테이지의 채널 정보 가져오기.
        //                               (채널 넘버 : 맵 넘버 -1 )
        aChannel = GameManager.main.vUserData.GetChannelData(aJumpMapSpec.aSpecNo - (1));
        // The unlocked info is always filled; the locked info is filled only when a previous
        // channel exists.
        vStageUnlockedInfo.SetUnlockedInfo(aJumpMapSpec);
        // 다음 채널이 잠겨있다면 해당 정보 넣어주기.
        if (aChannel.vChannel > 1)
        {
            //        채널 인덱스 - 1 = 전 채널 인덱스.
            vStageLockedInfo.SetLockedInfo(aJumpMapSpec, GameManager.main.vUserData.GetChannelData(aChannel.vChannel - 1));
        }

        // OPEN 여부에 따른 :: 해당 스테이지의 채널이 열려 있을 시에 양측의 정보를 Active 변경.
        vStageUnlockedInfo.vStageDetailInfo.SetActive(aChannel.vOpen >= 1);
        // Exactly one of the two detail panels is active after this call.
        vStageLockedInfo.vStageDetailInfo.SetActive(!(aChannel.vOpen >= 1));
    }

    public JumpMapSpec GetMapSpec()
    {
        return aJumpMapSpec;
    }

    private string _GetLimitCharacterString(int pMapSpecNo)
    {
        // Builds "label : name1,name2" from the character limits that are enabled.
        string lStrResult = LocalizingTable.get.GetLocalizingText("Stage_Limited_Character") + " : ";


        JumpMapSpecCharLimit lCharLimit = JumpMapSpecCharLimitTable.get.GetMapSpecCharLimit(pMapSpecNo);
        if (lCharLimit != null)
        {
            foreach (KeyValuePair<int, bool> data in lCharLimit.aDictCharacterLimit)
            {
                if (data.Value == true)
                {
                    JumpCharacterSpec lCharacterSpec = JumpCharacterSpecTable.get.FindSpec(data.Key);
                    //기본 캐릭터 1000 번 
                    if (lCharacterSpec.aSpecNo % 1000 != 1)
                    {
                        continue;
                    }
                    string lCharacterName = LocalizingTable.get.GetLocalizingText(lCharacterSpec.aBaseCostumeSpec.aLabelKey) + ",";
                    lStrResult += lCharacterName;
                }
            }
            // Drops the trailing comma. With no names, the result stays as the label, a colon and
            // a space.
            if (lStrResult.EndsWith(","))
            {
                lStrResult = lStrResult.Remove(lStrResult.Length - 1);
            }
        }
        return lStrResult;
    }

    public void ChkQuestInfo(bool isRoot)
    {
        // Same panel and quest update as Move, but without moving the card.
        aStageDetailInfo.SetActive(isRoot);

        // The quest pane shows only at root, with no active daily quest, on an open channel.
        ShowQuestInfo(isRoot && GameManager.main.vUserData.GetCurrentDailyQuest() == null && !(aChannel.vOpen < 1));
    }

    public void Move(GameObject target, bool pIsRoot)
    {
        aStageDetailInfo.SetActive(pIsRoot);

        ShowQuestInfo(pIsRoot && GameManager.main.vUserData.GetCurrentDailyQuest() == null && !(aChannel.vOpen < 1));

        StartCoroutine(MoveObject(target));
    }

    IEnumerator MoveObject(GameObject destination)
    {
        // Reparents first, so the captured position and scale are relative to the destination.
        this.gameObject.transform.SetParent(destination.transform);

        Vector3 myPos = this.gameObject.transform.localPosition;
        Vector3 myscale = this.gameObject.transform.localScale;
        this.gameObject.transform.localScale = myscale;
        float lElapsedTime = 0.0f;
        this.gameObject.transform.localScale = new Vector3(1, 1, 1);
        do
        {
            // Progress grows by four times the frame time, so the slide takes about 0.25 s. At 60
            // fps each frame adds about 0.067, which is roughly 15 frames.
            lElapsedTime += Time.deltaTime * 4.0f;
            this.gameObject.transform.localPosition = Vector3.Lerp(myPos, Vector3.zero, lElapsedTime);
            this.gameObject.transform.localScale = Vector3.Lerp(myscale, new Vector3(1, 1, 1), lElapsedTime);
            yield return null;
            // The check comes after the yield, so the frame that reaches 1 is still rendered
            // before the loop ends.
            if (lElapsedTime >= 1f)
            {
                break;
            }

        } while (lElapsedTime < 1f);

        // Snaps to the exact end values in case the last lerp step overshot or fell short.
        this.gameObject.transform.localPosition = Vector3.zero;
        this.gameObject.transform.localScale = new Vector3(1, 1, 1);

    }

    public void OnClickQuestPopup()
    {
        // Ignored entirely while alarms are disabled.
        if (aAlarmEnabled == false)
        {
            return;
        }

        if (vQuestInfo.aUserQuest.aCanReceiveReward)
        {
            // Ignores clicks while an earlier claim has not finished.
            if (!aReceived)
            {
                return;
            }

            aReceived = false;
            List<int> lRewardList = new List<int>();
            lRewardList.Add(vQuestInfo.aUserQuest.aId);
            GameManager.main.vHttpNetwork.Request_GetQuestReward(lRewardList, (int pError, object pRewardInfo) =>
            {
                // On error code 0 the gold and diamond values are only logged; the local reward is
                // applied later from the quest spec.
                if (pError == 0)
                {
                    Dictionary<string, object> lResult = (Dictionary<string, object>)pRewardInfo;
                    int lGold = int.Parse(lResult["rewardgold"].ToString());
                    int lCash = int.Parse(lResult["rewarddiamond"].ToString());
                    Logger.Log("Request_GetQuestReward - gold -" + lGold + "  - dia - " + lCash + " - " + this);

                    // 업데이트
                    GameManager.main.vUserData.UpdateQuest(lResult["list"]);

                    StartCoroutine(_ShowResetAnim());
                    GameManager.main.vAnalytics.LogStageRepeatClear(vQuestInfo.aUserQuest.aId);
                }
                else
                {
                    // On failure the flag is restored so the user can try the claim again.
                    aReceived = true;
                }
            });
        }
        else
        {
            // A quest that cannot be claimed yet only flashes the in-progress popup.
            StartCoroutine(_ShowQuestPopup());
        }
    }

    IEnumerator _ShowResetAnim()
    {
        vQuestInfo.vPopupReceiveReward.SetActive(false);
        // The balance is captured before the change so that the reward effect counts up from the
        // old total.
        int lStartCount = 0;
        // Gold rewards change gold with the PVPQuest type; every other reward type is added as
        // cash.
        if (vQuestInfo.aQuestSpec.aRewardType == GiftItem.GIFT_TYPE.GOLD)
        {
            lStartCount = GameManager.main.vUserData.aGold;
            GameManager.main.vUserData.ChangeGold(GameNetworkProtocol.GoldChangeType.PVPQuest, vQuestInfo.aQuestSpec.aRewardValue);
        }
        else
        {
            lStartCount = GameManager.main.vUserData.aTotalCash;
            GameManager.main.vUserData.ChangeCash(vQuestInfo.aQuestSpec.aRewardValue);
        }
        RewardEffect.ShowRewardffect(lStartCount, vQuestInfo.aQuestSpec.aRewardValue, (int)vQuestInfo.aQuestSpec.aRewardType, null);
        yield return new WaitForSeconds(0.1f);

        // Pips are turned off from last to first, 0.1 s apart.
        for (int i = vQuestInfo.vSteps.Length - 1; i >= 0; i--)
        {
            vQuestInfo.vSteps[i].SetActive(false);
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.3f);
        // After a 0.3 s pause the quest is reloaded, the pane is reshown, and claiming is allowed
        // again.
        vQuestInfo.SetQuestInfo(aJumpMapSpec.aSpecNo);
        ShowQuestInfo(GameManager.main.vUserData.GetCurrentDailyQuest() == null && !(aChannel.vOpen < 1));
        aReceived = true;
    }

    IEnumerator _ShowQuestPopup()
    {
        // Returns at once if the popup is already showing, so the timers never overlap.
        if (vQuestInfo.vPopupDoing.activeSelf)
        {
            yield break;
        }

        vQuestInfo.vPopupDoing.SetActive(true);
        yield return new WaitForSeconds(vQuestInfo.vPopupDelayTime);
        vQuestInfo.vPopupDoing.SetActive(false);
    }

    private void ShowQuestInfo(bool pIsRoot)
    {
        // Does nothing until SetQuestInfo has found a user quest.
        if (vQuestInfo.aUserQuest == null)
        {
            return;
        }
        vQuestInfo.vGO.SetActive(pIsRoot);
        if (pIsRoot)
        {
            GameUserData.GameUserQuest lQuest = vQuestInfo.aUserQuest;
            // An unclaimable quest shows the in-progress popup briefly, while a claimable one
            // shows the tween and the receive popup instead.
            if (lQuest.aCanReceiveReward == false)
            {
                vQuestInfo.vUGUITweenColor.gameObject.SetActive(false);
                vQuestInfo.vPopupReceiveReward.SetActive(false);
                StartCoroutine(_ShowQuestPopup());
            }
            else
            {
                vQuestInfo.vUGUITweenColor.gameObject.SetActive(true);
                vQuestInfo.vPopupReceiveReward.SetActive(true);
                vQuestInfo.vPopupDoing.SetActive(false);

            }
        }
        else
        {
            vQuestInfo.vUGUITweenColor.gameObject.SetActive(false);
            vQuestInfo.vPopupDoing.SetActive(false);
            vQuestInfo.vPopupReceiveReward.SetActive(false);
            StopCoroutine(_ShowQuestPopup());
        }

    }

    public void OnClickSelectCharacterButton()
    {
        if (aAlarmEnabled == false)
        {
            return;
        }
        StartCoroutine(_OnClickSelectCharacterButton());
    }

    IEnumerator _OnClickSelectCharacterButton()
    {
        // Turning the effect off and then on restarts it on each click. After fClickEffectTime,
        // character selection opens on the LobbyMenuMatch found in the scene.
        vStageUnlockedInfo.vButtonClickEffect.SetActive(false);
        vStageUnlockedInfo.vButtonClickEffect.SetActive(true);
        yield return new WaitForSeconds(fClickEffectTime);
        vStageUnlockedInfo.vButtonClickEffect.SetActive(false);


        aLobbyStage.ShowSelectCharacter();
    }

    /// <summary>
    /// The context menu entry allows running this from the inspector. It is called from Update
    /// every frame for open channels.
    /// </summary>
    [ContextMenu("OnTestCloseStageButton")]
    public void _CheckCanEnterStage() // 스테이지 입장 가능 확인
    {
        // Enough gold enables the button. For example, with 500 gold and an entry fee of 1000, the
        // button is disabled and shows the limit text.
        if (GameManager.main.vUserData.aGold >= aJumpMapSpec.aMinBettingEntrance)
        {
            vStageUnlockedInfo.vStartButton.enabled = true;
            vStageUnlockedInfo.vButtonText.text = LocalizingTable.get.GetLocalizingText("Lobby_Enter_Stage_Button");
            vStageUnlockedInfo.vButtonEffect.SetActive(true);
        }
        else
        {
            vStageUnlockedInfo.vStartButton.enabled = false;
            vStageUnlockedInfo.vButtonText.text = LocalizingTable.get.GetLocalizingText("Lobby_Enter_Stage_Limit");
            vStageUnlockedInfo.vButtonEffect.SetActive(false);
        }
        // Outlines and shadows are blue while the button is enabled and grey while it is disabled.
        Spawner.E_FONT_COLOR lFontColor = Spawner.E_FONT_COLOR.E_OUTLINE_BLUE;

        if (!vStageUnlockedInfo.vStartButton.enabled)
        {
            lFontColor = Spawner.E_FONT_COLOR.E_OUTLINE_GRAY;
        }

        for (int lOutlineIndex = 0; lOutlineIndex < vStageUnlockedInfo.vButtonOutline.Length; lOutlineIndex++)
        {
            vStageUnlockedInfo.vButtonOutline[lOutlineIndex].effectColor = Spawner.sGetFontColor(lFontColor);
        }

        for (int lShadowIndex = 0; lShadowIndex < vStageUnlockedInfo.vButtonShadow.Length; lShadowIndex++)
        {
            vStageUnlockedInfo.vButtonShadow[lShadowIndex].effectColor = Spawner.sGetFontColor(lFontColor);
        }
    }
}

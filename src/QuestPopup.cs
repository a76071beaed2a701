/*
 * Controls the daily quest popup. Each enable rebuilds it: it looks up scene managers, shows the
 * final quest's reward, sets the round strip and the current quest card, and Update refreshes the
 * reset countdown and its labels every frame. Each round's state comes from comparing the current
 * daily quest id modulo 10 with the round index. QuestMainDailyItem calls back into
 * GetQuestTypeImage, GetRoundImage, StartRoundEffect and RefreshDailyQuest. Closing unpauses the
 * game alarm, clears the user data reset flag, stops the exclusive sound, hides the popup and
 * notifies the matching manager and the lobby stage if they exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


/***
 * @brief 퀘스트 팝업 UI를 제어하는 클래스
 */
public class QuestPopup : PopUpManagerObject
{
    /// 퀘스트 종류 UI에 대한 인덱스(스프라이트)
    public enum QUEST_TYPE_IMAGE
    {
        /// <summary>
        /// The order of these values is the index into vArrIcon.
        /// </summary>
        WIN,
        WINING_STREAK,
        ACCUM_HEIGHT
    }

    public Image vTimeIcon;

    public Text vDailyTagText;
    public Text vRemainText;
    public Text vResetTimer;

    /// <summary>
    /// Indexed by round number, both for the strip and for the current quest card.
    /// </summary>
    public Sprite[] vRoundSprites;

    public Sprite[] vArrIcon;

    /// <summary>
    /// The last item is treated as the final reward round: it never gets a quest icon and is never
    /// set to CLEAR.
    /// </summary>
    public QuestChallengeRound[] vRoundItems = null;
    public Text vRefreshTimer;

    public Text vLastRewardValue;
    public QuestMainDailyItem vDailyQuest = null;

    public AudioClip vAudioEnableFx;
    public QuestToolTip questTooltip;


    /// <summary>
    /// Null means no daily quest is left, which switches the timer to the "next" labels.
    /// </summary>
    private GameUserData.GameUserQuest mNowQuest = null;

    private Color32 mActiveRemainColor = new Color32(211, 175, 138, 255);
    private Color32 mActiveRemainTimeColor = Color.white;
    private Color32 mActiveResetTimeColor = new Color32(181, 240, 0, 255);

    public TopUserInfo aMyInfo { get; private set; }
    public MatchingMgr aMatchingMgr { get; private set; }
    public LobbyMenuStage aLobbyMenuStage { get; private set; }

	void Awake()
	{
		vSetTransformActive = false;
	}

	void Update()
    {
        // Also reapplies the label keys and colors on every frame.
        _UpdateTimer();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Init runs on every enable, so a reopened popup is rebuilt from current user data.
        Init();

        questTooltip.CloseTooltip();
    }

    public override void OnClickDestroy()
    {
        GameManager.main.vGameAlarm.ExecutePause(false);
        GameManager.main.vUserData.SetReset(false);
        SoundManager.main.StopExclusiveFx();

        base.gameObject.SetActive(false);

        if (aMatchingMgr != null)
            aMatchingMgr.CloseQuestPopup();

        // The lobby stage is refreshed only after the tutorial is cleared.
        if(aLobbyMenuStage != null && GameManager.main.vUserData.IsClearTutorial())
        {
            aLobbyMenuStage.RefreshStageInfo();
        }
    }

    /***
     * @brief 초기화
     */
    public void Init()
	{
        SoundManager.main.PlayExclusiveFx(vAudioEnableFx, false);

        // Each lookup is null when that object is not in the scene, which disables its part of the
        // close handling.
        aMyInfo = FindObjectOfType<TopUserInfo>() as TopUserInfo;
        aMatchingMgr = FindObjectOfType<MatchingMgr>() as MatchingMgr;
        aLobbyMenuStage = FindObjectOfType<LobbyMenuStage>() as LobbyMenuStage;

        // With a matching manager present, the whole popup hierarchy is moved to layer 15.
        if (aMatchingMgr)
        {
            ObjectUtil.ChangeLayersRecursively(transform, 15);
        }

        // Cleared first, so it stays empty when there are no daily quests or the last spec is
        // missing.
        vLastRewardValue.text = string.Empty;

        List<GameUserData.GameUserQuest> lQuestList = GameManager.main.vUserData.GetQuests(JumpQuestSpec.QuestCategory.Daily);
        if (lQuestList.Count > 0)
        {
            // 제일 마지막 퀘스트 보상을 표시
            JumpQuestSpec _LastSpec = CSVTableSingleton<JumpQuestSpecTable>.get.GetSpec(lQuestList[lQuestList.Count - 1].aId);
            if (_LastSpec != null)
            {
                vLastRewardValue.text = StringBuilderUtil.get.GetNumberComma(_LastSpec.aRewardValue);
            }
        }

        // No quest was just claimed, so 0 is passed as the previous id.
        RefreshDailyQuest(0);
        _UpdateTimer();
    }

    public void OpenTooltip(int index)
    {
    }

    public void RefreshDailyQuest(int pPrevQuestId)
    {
        _SetRoundData(pPrevQuestId);

        GameUserData.GameUserQuest lNowQuest = GameManager.main.vUserData.GetCurrentDailyQuest();
        // Kept so the timer can choose its labels each frame.
        mNowQuest = lNowQuest;
        if(mNowQuest != null)
        {
            JumpQuestSpec lQuestSpec = CSVTableSingleton<JumpQuestSpecTable>.get.GetSpec(mNowQuest.aId);
            vDailyQuest.Init(this, lQuestSpec, JumpQuestSpec.QuestCategory.Daily);
        }
        else
        {
            vDailyQuest.Init(this, null, JumpQuestSpec.QuestCategory.Daily);
        }
    }

    public Sprite GetQuestTypeImage(JumpQuestSpec.QuestType pType)
    {
        switch (pType)
        {
            case JumpQuestSpec.QuestType.Win: return vArrIcon[(int)QUEST_TYPE_IMAGE.WIN];
            case JumpQuestSpec.QuestType.WinningStreak: return vArrIcon[(int)QUEST_TYPE_IMAGE.WINING_STREAK];
            case JumpQuestSpec.QuestType.AccumHeight: return vArrIcon[(int)QUEST_TYPE_IMAGE.ACCUM_HEIGHT];
        }

        // Any other quest type, including Quest_Complete, gets no icon.
        return null;
    }

    public Sprite GetRoundImage(int pIdx)
    {
        // pIdx must be below the vRoundSprites length, or this throws.
        return vRoundSprites[pIdx];
    }

    /***
     * @brief 라운드 종류 설정
     */
    private void _SetRoundData(int pPrevQuestId)
    {
        // Indexed by round below, so it needs at least vRoundItems.Length - 1 entries.
        List<JumpQuestSpec> _QuestCategory = CSVTableSingleton<JumpQuestSpecTable>.get.GetQuestCategory(JumpQuestSpec.QuestCategory.Daily);

        GameUserData.GameUserQuest lNowQuest = GameManager.main.vUserData.GetCurrentDailyQuest();

        // Example with 4 items and a current id ending in 2: rounds 0 and 1 show as cleared
        // without animation, round 2 is NOW and round 3 is NOT_CLEAR. With no current quest, every
        // round shows as completed.
        for (int i = 0; i < vRoundItems.Length; ++i)
        {
            if(i < vRoundItems.Length - 1)
                vRoundItems[i].Init(GetQuestTypeImage(_QuestCategory[i].aType), vRoundSprites[i]);

            if(lNowQuest != null && lNowQuest.aId % 10 == i)
            {
                vRoundItems[i].SetNowRoundActive(QuestChallengeRound.CHALLENGE_ROUND_STATUS.NOW);
            }
            else if(lNowQuest != null && lNowQuest.aId % 10 > i)
            {
                // The final round keeps its earlier status but still shows the completed marker.
                if (i < vRoundItems.Length - 1)
                {
                    vRoundItems[i].SetNowRoundActive(QuestChallengeRound.CHALLENGE_ROUND_STATUS.CLEAR);
                }
                vRoundItems[i].StartCompleteEffectNoAnim();
            }
            else
            {
                if(lNowQuest != null)
                    vRoundItems[i].SetNowRoundActive(QuestChallengeRound.CHALLENGE_ROUND_STATUS.NOT_CLEAR);
                else
                {
                    if (i < vRoundItems.Length - 1)
                    {
                        vRoundItems[i].SetNowRoundActive(QuestChallengeRound.CHALLENGE_ROUND_STATUS.CLEAR);
                    }
                    vRoundItems[i].StartCompleteEffectNoAnim();
                }
            }
        }
    }

    public void StartRoundEffect(int pIdx)
    {
        // Called with the claimed quest's id modulo 10.
        vRoundItems[pIdx].StartCompleteEffect();
    }

    private void _SetRemainTimeColor(bool pActive)
    {
        // True while a daily quest remains; both branches use the same icon and label color and
        // differ in timer color and label keys.
        if (pActive)
        {
            vTimeIcon.color = mActiveRemainColor;
            vRemainText.color = mActiveRemainColor;

            vResetTimer.color = mActiveRemainTimeColor;

            LocalizingText lTextLocalizing = vDailyTagText.gameObject.GetComponent<LocalizingText>();
            lTextLocalizing.vLocalizingKey = "Daily_Quest_Popup_Title";

            lTextLocalizing.UpdateText();

            lTextLocalizing = vRemainText.gameObject.GetComponent<LocalizingText>();
            lTextLocalizing.vLocalizingKey = "Daily_Quest_Popup_RemainTime";

            lTextLocalizing.UpdateText();
        }
        else
        {
            vTimeIcon.color = mActiveRemainColor;
            vRemainText.color = mActiveRemainColor;

            vResetTimer.color = mActiveResetTimeColor;

            LocalizingText lTextLocalizing = vDailyTagText.gameObject.GetComponent<LocalizingText>();
            lTextLocalizing.vLocalizingKey = "Daily_Quest_Popup_Title_Next";

            lTextLocalizing.UpdateText();

            lTextLocalizing = vRemainText.gameObject.GetComponent<LocalizingText>();
            lTextLocalizing.vLocalizingKey = "Daily_Quest_Popup_RemainTime_Next";

            lTextLocalizing.UpdateText();
        }
    }

    private void _UpdateTimer()
    {
       // The countdown is computed from the user's time zone offset and daily server time.
       vResetTimer.text = StringBuilderUtil.get.GetRemainTimeString(GameManager.main.vUserData.aTimeZoneOffset, GameManager.main.vUserData.aDailyServerTime);

       _SetRemainTimeColor((mNowQuest == null) ? false : true);
    }
}

/*
 * Sends gameplay, shop, tutorial, social and daily-login events to the vGoogleAnalyticsV3
 * component, and defines GameBot, a bot platform profile that returns fixed values and builds
 * profile image URLs. Every GameAnalytics event goes through _LogEvent, which builds one event hit
 * from a category, an action, a label and a numeric value. The event methods share counters kept
 * in PlayerPrefs: a total play count and a today play count, both raised by LogCharacterUsage, and
 * a login day count raised at most once per calendar day by LogDayCount. Methods such as
 * LogAchievementClear, LogFirstPurchase and LogHeightByPlayCount read those counters and send them
 * as values, so their numbers reflect whatever the counting calls stored before them. Each event
 * call also reads GameConfig.get, and most read GameManager.main, so both must exist before any
 * event is logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Reference fields are assigned in the inspector. The string fields are event categories, action
/// prefixes and labels, so changing one changes the names under which events are grouped in the
/// reports.
/// </summary>
public class GameAnalytics : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for the cumulative play count. Only _AddPlayCount raises it, and it is read
    /// by LogHeightByPlayCount, LogAchievementClear and LogFirstPurchase.
    /// </summary>
    private static readonly string cPlayCountPrefKey = "PvPPlayCount";
    /// <summary>
    /// Today's play count. _AddPlayCount resets it to 0 when the date stored under
    /// cSessionTodayPlayPrefKey is not today's date.
    /// </summary>
    private static readonly string cTodayPlayCountPrefKey = "PvPTodayPlayCount";
    /// <summary>
    /// Number of distinct calendar days with a session. _LogDayCount raises it by one at most once
    /// per day.
    /// </summary>
    private static readonly string cDayCountPrefKey = "PvPDayCount";
    /// <summary>
    /// Both timestamp keys store DateTime.Now.ToString() and are read back with DateTime.Parse, so
    /// only their Date part is compared.
    /// </summary>
    private static readonly string cSessionTodayPlayPrefKey = "PvPTodayPlaySession";
    private static readonly string cSessionDayPrefKey = "PvPSessionDay";
    /// <summary>
    /// Only the existence of this key matters. StartSession tests HasKey and never reads the stored
    /// value.
    /// </summary>
    private static readonly string cNewUserPrefKey = "PvPNewUser";
    /// <summary>
    /// Holds 0 until LogFirstPurchase writes 1 after sending its two events.
    /// </summary>
    private static readonly string cFirstPurchasePrefKey = "PvPFirstPurchase";
    private static readonly string cActiveLogSet = "v01_";

    public GameManager vManager;
    public GoogleAnalyticsV3 vGoogleAnalyticsV3;
    public string vUserCategory = "User";
    public string vUserNewSession = "NewSession";
    public string vUserLoginActionPrefix = "LoginDay";
    public string vCharacterUsageCategory = "CharacterUsage";
    public string vCharacterUsageActionPrefix = "CharacterUsage:";
    public string vCharacterUnlockCategory = "CharacterUnlock";
    public string vCharacterUnlockActionPrefix = "CharacterUnlock:";
    public string vCustomUnlockCategory = "CustomUnlock";
    public string vCustomUnlockActionPrefix = "CustomUnlock:";
    public string vUnlockTimingCategory = "UnlockTiming";
    public string vUnlockTimingActionPrefix = "UnlockTiming:";
    public string vHeightCategory = "Height";
    public string vHeightActionPrefix = "Height:";
    public int vHeightLogPlayCountLimit = 300;
    public string vGameOverStateCategory = "GameOverState";
    public string vGameOverStateActionPrefix = "GameOverState:";
    public string vGoldRewardCategory = "GoldReward";
    public string vGoldRewardActionPrefix = "GoldReward:";
    public string vGoldRewardLabel = "Gold Reward";
    public string vPushCategory = "Push";
    public string vPushActionPrefix = "Push:";
    public string vInGamePlayCountCategory = "InGamePlayCount";
    public string vInGamePlayCountActionPrefix = "InGamePlayCount:";
    public string vInGamePlayCountLabel = "InGamePlayCount";
    public string vShopItemCategory = "ShopItem";
    public string vShopItemActionPrefix = "ShopItem:";
    public string vMoreGameButtonCategory = "MoreGameButton";
    public string vMoreGameButtonActionPrefix = "MoreGameButton:";
    public string vMoreGameButtonEventPostfix = "Event:";
    public string vMoreGameLinkCategory = "MoreGameLink";
    public string vMoreGameLinkActionPrefix = "MoreGameLink:";
    public string vMoreGameLinkEventPostfix = "Event:";
    public string vFaceBookAppInviteActionPrefix = "AppInvite";

    /// <summary>
    /// The vPvP fields below are passed to _LogEvent as event categories. The action text is built
    /// inside each Log method.
    /// </summary>
    public string vPvPInGame_Char_PlayCount = "CharPlayCount";
    public string vPvPInGame_Char_UserVs_ResultWin = "CharUserVsWin";
    public string vPvPInGame_Char_UserVs_ResultLose = "CharUserVsLose";
    public string vPvPInGame_Char_UserVs_ResultDraw = "CharUserVsDraw";

    public string vPvPInGame_Char_Channel_UserVS_ResultWin = "UserVs_Win_Channel";
    public string vPvPInGame_Char_Channel_UserVS_ResultLose = "UserVs_Lose_Channel";
    public string vPvPInGame_Char_Channel_UserVS_ResultDraw = "UserVs_Draw_Channel";

    public string vPvPInGame_Char_BotVs_ResultWin = "CharBotVsWin";
    public string vPvPInGame_Char_BotVs_ResultLose = "CharBotVsLose";
    public string vPvPInGame_Char_BotVs_ResultDraw = "CharUserVsDraw";

    public string vPvPInGame_Char_Channel_BotVs_ResultWin = "BotVs_Win_Channel";
    public string vPvPInGame_Char_Channel_BotVs_ResultLose = "BotVs_Lose_Channel";
    public string vPvPInGame_Char_Channel_BotVs_ResultDraw = "BotVs_Draw_Channel";

    public string vPvPInGame_Char_BestHeight = "CharHeight";
    public string vPvPInGame_Char_Strength_BestHeight = "CharStrengthHeight";

    public string vPvPInGame_Char_AccEquipGrade_BestHeight = "AccEquip_Grade_Height";
    public string vPvPInGame_Char_AccEquipID_BestHeight = "AccEquip_ID_Height";

    public string vPvPInGame_Char_Height_ByRangePlay = "PlayByHeight";
    public string vPvPInGame_Char_BestCombo = "CharMaxCombo";
    public string vPvPInGame_Char_MissComboCount = "CharMissCombo";
    public string vPvPInGame_Char_UseASkillCount = "CharUseSkillA";
    public string vPvPInGame_Char_UseBSkillCount = "CharUseSkillB";
    public string vPvPInGame_GameoverType = "GameOverState";

    public string vPvPQuest_Clear_Progress_ByPlay = "Quest_Clear_Today_PlayCount_V2";
    public string vPvPQuest_Clear_Stage_RepeatCount = "StageRepeatClear";

    public string vPvPAchievement_Clear_ID_ByPlay = "Achievement_Clear_PlayCount";
    public string vPvPAchievement_Clear_ID_ByDay = "Achievement_Clear_DayCount";

    public string vPvPAccessory_EquipPath = "Accessory_Equip_Path";
    public string vPvPAccessory_Gacha_ID_Count = "Gacha_Use";

    public string vPvPShop_FirstPurchase_ByDay = "FirstPurchase_ByDay";
    public string vPvPShop_FirstPurchase_ByPlay = "FirstPurchase_ByPlay";
    public string vPvPShop_CloseOfferPopupCount = "SpecialOffer_Popup";
    public string vPvPShop_Purchase_ID_Count = "Purchase_Item";

    public string vPvPTutorial_BaseClear_ID_Count = "TutorialClear";
    public string vPvPGameQuit_Scene_State = "GameQuit_Scene";

    public string vPvPFriend_Invite_Count = "FriendInvite";
    public string vPvPFriend_FriendlyMatch_Count = "FriendMatch";



    public string vPvPFreeGold_Path = "FreeGold_Path";
    public string vPvPFreeGold_Path_Shop = "FreeGold_Path_Shop";
    public string vPvPFreeGold_Path_TreasureBox = "FreeGold_Path_TreasureBox";
    public string vPvPFreeGold_Path_AdVideo = "FreeGold_Path_AdVideo";
    public string vPvPFreeGold_Path_FreeCharge = "FreeGold_Path_FreebieBox";
    public string vPvPFreeDiamond_Path = "FreeDiamond_Path";
    public string vPvPFreeDiamond_Path_Offerwall = "OfferWall";

    public string vPvPFaceBookCategory = "FaceBook";
    public string vPvPFaceBookFirstLoginAction = "FirstLogin";
    public string vPvPFaceBookFeedShareAction = "FeedShare";

    public string vDayCountCategory = "DayCount";
    public string vDayCountPlayActionPrefix = "SessionCount";
    public string vDayCountLoginActionPostfix = "Day";
    /// <summary>
    /// Each prefix is followed by the day count and then vDayCountDayRangeCountActionPostfix. For
    /// example, prefix _7 with day count 4 gives "DayCount: In_7_Days_4_Times".
    /// </summary>
    public string vDayCountDayRangeCountActionPrefix_1 = "DayCount: In_1_Days_";
    public string vDayCountDayRangeCountActionPrefix_2 = "DayCount: In_2_Days_";
    public string vDayCountDayRangeCountActionPrefix_3 = "DayCount: In_3_Days_";
    public string vDayCountDayRangeCountActionPrefix_7 = "DayCount: In_7_Days_";
    public string vDayCountDayRangeCountActionPrefix_15 = "DayCount: In_15_Days_";
    public string vDayCountDayRangeCountActionPrefix_30 = "DayCount: In_30_Days_";
    public string vDayCountDayRangeCountActionPostfix = "_Times";

    public string vPvPRatePopup_Click_Count = "RatePopup";

    /// <summary>
    /// _LogDayCount stops reporting once the day count exceeds this value. _LogDayCount_Remaining
    /// also uses it as the upper play-day bound of the last bucket.
    /// </summary>
    private const int cDayCountLimit = 30;
    /// <summary>
    /// The top bucket for LogHeightByPlayCount. Play counts at or above this value are reported as
    /// 500.
    /// </summary>
    private const int cMaximumPlayCount = 500;

    /// <summary>
    /// Only reports missing inspector references. The component keeps running, so a missing
    /// reference surfaces later when an event method dereferences it.
    /// </summary>
    private void Awake()
    {
        if (vManager == null)
        {
            Logger.LogError("vManager is empty - " + this);
        }

        if (vGoogleAnalyticsV3 == null)
        {
            Logger.LogError("vGoogleAnalyticsV3 is empty - " + this);
        }
    }

    public void DispatchHits()
    {
        // Forwards to the analytics component to send queued hits now instead of waiting for its
        // own dispatch cycle.
        vGoogleAnalyticsV3.DispatchHits();
    }

    public void StartSession()
    {
        // The bundle version is set before StartSession so the session is tagged with the running
        // build's version.
        vGoogleAnalyticsV3.bundleVersion = Application.version;
        vGoogleAnalyticsV3.StartSession();

        // 유저 신규 체크
        if (PlayerPrefs.HasKey(cNewUserPrefKey) == false)
        {
            // The flag is written before the event is sent. The new-user event therefore fires
            // once per PlayerPrefs store, including when the same store starts many sessions.
            PlayerPrefs.SetInt(cNewUserPrefKey, 1);
            _LogEvent(vUserCategory, vUserNewSession, 1L);
        }
    }

    public void LogDayCount()
    {
        _LogDayCount();
    }

    public void LogScreen(string pScreenName = "")
    {
        // pScreenName only appears in the debug log. The reported screen name always comes from
        // the active scene through _GetLogSceneName, which can return an empty string or null.
        string lSceneName = _GetLogSceneName();

        Logger.Log(pScreenName + " [GA] vGoogleAnalyticsV3.LogScreen() pScreenName=" + lSceneName);
        vGoogleAnalyticsV3.LogScreen(new AppViewHitBuilder().SetScreenName(lSceneName));
    }

    /// <summary>
    /// This is the only caller of _AddPlayCount here, so the play counters count only non-friendly
    /// matches played after the tutorial was cleared.
    /// </summary>
    public void LogCharacterUsage(JumpCharacterSpec pCharacterSpec)
    {
        // 친선전은 남기지 않는다.
        if (GameManager.main.aFriendMatch == true)
        {
            return;
        }

        // 플레이가 강제 변경 될 수 있어 체크
        if (GameManager.main.vUserData.IsClearTutorial() == false)
        {
            return;
        }

        string lLogText = "CharacterPlayCount:" + pCharacterSpec.aSpecName;

        // The character's play event goes out first. The play counters are then raised, so later
        // events in the same match see the new count.
        _LogEvent(vPvPInGame_Char_PlayCount, lLogText, 1L);

        // 캐릭터 플레이 카운트 기록
        _AddPlayCount();

    }

    /// <summary>
    /// The height is sent as the event value. The action is "Height_&lt;name&gt;:", with a balance
    /// suffix added by _LogEvent when balance variation is on.
    /// </summary>
    public void LogCharacterHeight(string pCharName, int pHeight)
    {
        string lLogText = "Height_" + pCharName + ":";
        _LogEvent(vPvPInGame_Char_BestHeight, lLogText, pHeight);
    }

    public void LogCharacterStrengthHeight(string pCharName, int pFactor, int pHeight)
    {
        string lLogText = "StrengthHeight_" + pCharName + "_" + pFactor + ":";
        _LogEvent(vPvPInGame_Char_Strength_BestHeight, lLogText, pHeight);
    }

    /// <summary>
    /// Builds a grade triple in the order necklace, left ring, right ring. A slot is -1 when its id
    /// is 0 or GetAcc returns null. For example, a necklace of grade 2, no left ring and a right
    /// ring of grade 3 give "2_-1_3".
    /// </summary>
    public void LogCharacterAccEquipGradeHeight(string pCharName, JumpCharacter pCharacter, int pHeight)
    {

        int lItemGradeNecklace = -1;
        int lItemGradeLeftRing = -1;
        int lItemGradeRightRing = -1;

        GameUserData.GameUserAcc lNecklace;
        if (pCharacter.aAccNecklace != 0)
        {
            lNecklace = GameManager.main.vUserData.GetAcc(pCharacter.aAccNecklace);
            if (lNecklace != null)
            {
                lItemGradeNecklace = (int)lNecklace.aSpec.aGrade;
            }
        }
        GameUserData.GameUserAcc lLeftRing;
        if (pCharacter.aAccLeftRing != 0)
        {
            lLeftRing = GameManager.main.vUserData.GetAcc(pCharacter.aAccLeftRing);
            if (lLeftRing != null)
            {
                lItemGradeLeftRing = (int)lLeftRing.aSpec.aGrade;
            }
        }
        GameUserData.GameUserAcc lRightRing;
        if (pCharacter.aAccRightRing != 0)
        {
            lRightRing = GameManager.main.vUserData.GetAcc(pCharacter.aAccRightRing);
            if (lRightRing != null)
            {
                lItemGradeRightRing = (int)lRightRing.aSpec.aGrade;
            }
        }

        string lAccGrade = string.Format("{0}_{1}_{2}", lItemGradeNecklace, lItemGradeLeftRing, lItemGradeRightRing);

        // The prefix is joined directly to the name with no separator, giving
        // "AccEquip_Grade_Height<name>_2_-1_3:".
        string lLogText = "AccEquip_Grade_Height" + pCharName + "_" + lAccGrade + ":";
        _LogEvent(vPvPInGame_Char_AccEquipGrade_BestHeight, lLogText, pHeight);
    }

    /// <summary>
    /// Same slot walk as the grade variant, but each slot reports the accessory id, and an empty or
    /// unresolved slot reports 0. A necklace with id 12 and no rings gives "12_0_0".
    /// </summary>
    public void LogCharacterAccEquipIDHeight(string pCharName, JumpCharacter pCharacter, int pHeight)
    {

        int lItemIDNecklace = 0;
        int lItemIDLeftRing = 0;
        int lItemIDRightRing = 0;

        GameUserData.GameUserAcc lNecklace;
        if (pCharacter.aAccNecklace != 0)
        {
            lNecklace = GameManager.main.vUserData.GetAcc(pCharacter.aAccNecklace);
            if (lNecklace != null)
            {
                lItemIDNecklace = lNecklace.aAccId;
            }
        }
        GameUserData.GameUserAcc lLeftRing;
        if (pCharacter.aAccLeftRing != 0)
        {
            lLeftRing = GameManager.main.vUserData.GetAcc(pCharacter.aAccLeftRing);
            if (lLeftRing != null)
            {
                lItemIDLeftRing = lLeftRing.aAccId;
            }
        }
        GameUserData.GameUserAcc lRightRing;
        if (pCharacter.aAccRightRing != 0)
        {
            lRightRing = GameManager.main.vUserData.GetAcc(pCharacter.aAccRightRing);
            if (lRightRing != null)
            {
                lItemIDRightRing = lRightRing.aAccId;
            }
        }

        string lAccGrade = string.Format("{0}_{1}_{2}", lItemIDNecklace, lItemIDLeftRing, lItemIDRightRing);

        string lLogText = "AccEquip_ID_Height" + pCharName + "_" + lAccGrade + ":";
        _LogEvent(vPvPInGame_Char_AccEquipID_BestHeight, lLogText, pHeight);
    }

    /// <summary>
    /// Groups the height by how many plays the user has made. Counts below 450 map to the next
    /// multiple of 50 above them: 0 to 49 gives 50, and 120 gives 150.
    /// </summary>
    public void LogHeightByPlayCount(int pHeight)
    {
        int lCurrentPlayCount = PlayerPrefs.GetInt(cPlayCountPrefKey, 0);

        int lRangePlay = 50;
        int lLogRankPlay = 0;


        // Counts of 500 or more skip the loop and share the top bucket 500.
        if (lCurrentPlayCount >= cMaximumPlayCount)
        {
            lLogRankPlay = cMaximumPlayCount;
        }
        else
        {
            for (int i = lRangePlay; i < cMaximumPlayCount; i += lRangePlay)
            {
                if (lCurrentPlayCount < i)
                {
                    lLogRankPlay = i;
                    break;
                }
            }
        }

        string lLogText = "HeightByPlay_" + lLogRankPlay;
        _LogEvent(vPvPInGame_Char_Height_ByRangePlay, lLogText, pHeight);
    }

    /// <summary>
    /// Sends two events for a match against a user. One is keyed by map and character, the other by
    /// map only, so results can be compared both per character and per channel.
    /// </summary>
    public void LogResultUserWinLose(string pCharName, MatchingMgr.ResultType pResultType)
    {
        string lWinLoseText = string.Empty;
        string lOnlyChannelText = string.Empty;
        switch (pResultType)
        {
            case MatchingMgr.ResultType.Win:
                lWinLoseText = vPvPInGame_Char_UserVs_ResultWin;
                lOnlyChannelText = vPvPInGame_Char_Channel_UserVS_ResultWin;
                break;
            case MatchingMgr.ResultType.Lose:
                lWinLoseText = vPvPInGame_Char_UserVs_ResultLose;
                lOnlyChannelText = vPvPInGame_Char_Channel_UserVS_ResultLose;
                break;
            case MatchingMgr.ResultType.Draw:
                lWinLoseText = vPvPInGame_Char_UserVs_ResultDraw;
                lOnlyChannelText = vPvPInGame_Char_Channel_UserVS_ResultDraw;
                break;
        }

        // The channel is the number of the map spec currently set in the user data. It is read at
        // call time, so it must still match the finished match.
        int lCurMapNo = GameManager.main.vUserData.aPlayerJumpMapSpec.aSpecNo;

        string lLogText = "UserMatchResult_Channel_" + lCurMapNo + "_" + pCharName + ":";
        _LogEvent(lWinLoseText, lLogText, 1L);

        string lOnlyChannelLogText = "UserMatchResult_OnlyChannel_" + lCurMapNo + ":";
        _LogEvent(lOnlyChannelText, lOnlyChannelLogText, 1L);
    }

    /// <summary>
    /// Mirrors LogResultUserWinLose with the bot category fields and a "BotMatchResult" action
    /// text.
    /// </summary>
    public void LogResultBotWinLose(string pCharName, MatchingMgr.ResultType pResultType)
    {
        string lWinLoseText = string.Empty;
        string lOnlyChannelText = string.Empty;

        switch (pResultType)
        {
            case MatchingMgr.ResultType.Win:
                lWinLoseText = vPvPInGame_Char_BotVs_ResultWin;
                lOnlyChannelText = vPvPInGame_Char_Channel_BotVs_ResultWin;
                break;
            case MatchingMgr.ResultType.Lose:
                lWinLoseText = vPvPInGame_Char_BotVs_ResultLose;
                lOnlyChannelText = vPvPInGame_Char_Channel_BotVs_ResultLose;

                break;
            case MatchingMgr.ResultType.Draw:
                lWinLoseText = vPvPInGame_Char_BotVs_ResultDraw;
                lOnlyChannelText = vPvPInGame_Char_Channel_BotVs_ResultDraw;
                break;
        }

        int lCurMapNo = GameManager.main.vUserData.aPlayerJumpMapSpec.aSpecNo;

        string lLogText = "BotMatchResult_Channel_" + lCurMapNo + "_" + pCharName + ":";
        _LogEvent(lWinLoseText, lLogText, 1L);

        string lOnlyChannelLogText = "BotMatchResult_OnlyChannel_" + lCurMapNo + ":";
        _LogEvent(lOnlyChannelText, lOnlyChannelLogText, 1L);
    }

    /// <summary>
    /// The value sent is whatever count the caller passes in pMissCnt.
    /// </summary>
    public void LogBestComboCount(string pCharName, int pMissCnt)
    {
        string lLogText = "BestComboCount_" + pCharName + ":";
        _LogEvent(vPvPInGame_Char_BestCombo, lLogText, pMissCnt);
    }

    public void LogMissComboCount(string pCharName, int pMissCnt)
    {
        string lLogText = "ComboMissCount_" + pCharName + ":";
        _LogEvent(vPvPInGame_Char_MissComboCount, lLogText, pMissCnt);
    }

    /// <summary>
    /// Both skill counts share one action text and differ only in category and value.
    /// </summary>
    public void LogUseSkillCount(string pCharName, int pSkillCntA, int pSkillCntB)
    {
        string lLogText = "UseSkillCount_" + pCharName + ":";
        _LogEvent(vPvPInGame_Char_UseASkillCount, lLogText, pSkillCntA);
        _LogEvent(vPvPInGame_Char_UseBSkillCount, lLogText, pSkillCntB);
    }

    public void LogStageRepeatClear(int pQuestID)
    {
        string lLogText = "StageRepeatCount_" + pQuestID + ":";
        _LogEvent(vPvPQuest_Clear_Stage_RepeatCount, lLogText, 1L);
    }

    /// <summary>
    /// Sends the same achievement action twice. The first carries the cumulative play count and the
    /// second the login day count, both read from PlayerPrefs at the moment of the call.
    /// </summary>
    public void LogAchievementClear(int pAchievementID)
    {
        int lCurrentPlayCount = PlayerPrefs.GetInt(cPlayCountPrefKey, 0);
        int lCurrentDayCount = PlayerPrefs.GetInt(cDayCountPrefKey, 0);

        string lLogText = "AchievementClear_" + pAchievementID + ":";

        // 업적 클리어 기록_ByPlay
        _LogEvent(vPvPAchievement_Clear_ID_ByPlay, lLogText, lCurrentPlayCount);

        // 업적 클리어 기록_ByDay
        _LogEvent(vPvPAchievement_Clear_ID_ByDay, lLogText, lCurrentDayCount);
    }

    // 첫 구매 기록
    public void LogFirstPurchase()
    {
        // The flag is set only after both events below are sent, so the first-purchase pair is
        // logged once per PlayerPrefs store.
        int lCheckFirstPurchase = PlayerPrefs.GetInt(cFirstPurchasePrefKey, 0);

        if (lCheckFirstPurchase != 0)
        {
            // 최초 구매가 아니라면 건너뛴다.
            return;
        }

        int lCurrentPlayCount = PlayerPrefs.GetInt(cPlayCountPrefKey, 0);
        int lCurrentDayCount = PlayerPrefs.GetInt(cDayCountPrefKey, 0);

        string lLogText = "FirstPurchase:";

        // 첫 구매 기록_ByPlay
        _LogEvent(vPvPShop_FirstPurchase_ByPlay, lLogText, lCurrentPlayCount);

        // 첫 구매 기록_ByDay
        _LogEvent(vPvPShop_FirstPurchase_ByDay, lLogText, lCurrentDayCount);

        PlayerPrefs.SetInt(cFirstPurchasePrefKey, 1);

    }

    public void LogPurchaseItem(string pItemName)
    {
        // 구매정보기록
        string lLogText = "PurchaseID_" + pItemName + ":";
        _LogEvent(vPvPShop_Purchase_ID_Count, lLogText, 1L);
    }

    /// <summary>
    /// pIsClose true logs a close of the special offer popup; false logs a buy from it. Both go to
    /// the same category with value 1.
    /// </summary>
    public void LogSpecialOfferPopup(bool pIsClose)
    {
        string lActionText = string.Empty;

        if (pIsClose == true)
        {
            // 닫기
            lActionText = "Popup_Close:";
        }
        else
        {
            // 구매
            lActionText = "Popup_Buy:";
        }

        _LogEvent(vPvPShop_CloseOfferPopupCount, lActionText, 1L);
    }

    public void LogGameQuitScene()
    {
        // With no lobby manager present the scene name is null, and string concatenation turns it
        // into "SceneName:" followed by nothing.
        string lLogText = "SceneName:" + _GetLogSceneName();
        _LogEvent(vPvPGameQuit_Scene_State, lLogText, 1L);
    }

    /// <summary>
    /// Maps the active scene to a report name. Story, Matchhing and Loading keep their own names
    /// and BattleStage_UGUI becomes "InGame". BattleLobby uses the lobby's current menu name, or
    /// returns null when no PVPLobbyMgr is found. mainMenu, Exit_Scene and any unlisted scene give
    /// an empty string.
    /// </summary>
    private string _GetLogSceneName()
    {
        var lCurScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        var lLogScreenName = string.Empty;
        switch (lCurScene.name)
        {
            case "Story":
            case "Matchhing":
            case "Loading":
                lLogScreenName = lCurScene.name;
                break;

            case "BattleStage_UGUI":
                lLogScreenName = "InGame";
                break;

            case "BattleLobby":

                // FindObjectOfType searches the loaded objects each time this runs, so the lookup
                // cost comes with every screen or quit event logged from the lobby.
                PVPLobbyMgr lPVPLobbyMgr = GameObject.FindObjectOfType<PVPLobbyMgr>();
                if (lPVPLobbyMgr != null)
                {
                    lLogScreenName = lPVPLobbyMgr.GetCurrentMenuName();
                }
                else
                {
                    Logger.LogError("LogGameQuitScene:PVPLobbyMgr is null!");
                    return null;
                }

                break;

            // 이 안에서는 Popup이 닫힐 뿐이니 이벤트를 남기지 않는다.
            case "mainMenu":
            // 게임종료 진행 중에는 이벤트를 남기지 않는다.
            case "Exit_Scene":
                break;
        }

        return lLogScreenName;
    }

    public void LogFaceBookFirstLogin()
    {
        _LogEvent(vPvPFaceBookCategory, vPvPFaceBookFirstLoginAction, 1L);
    }

    public void LogFaceBookFeedShare()
    {
        _LogEvent(vPvPFaceBookCategory, vPvPFaceBookFeedShareAction, 1L);
    }

    /// <summary>
    /// The tutorial type comes from GameConfig: 0 means TypeA and any other value TypeB. The win
    /// count is reported plus one, so pTutorialWinCnt 0 gives "TypeA_Tutorial_WinCount:1".
    /// </summary>
    public void LogTutorialClear(int pTutorialWinCnt)
    {
        string lSelectTutorialType = "";

        if (GameConfig.get.aUseBETutorialVersion2 == 0)
        {
            lSelectTutorialType = "TypeA_";
        }
        else
        {
            lSelectTutorialType = "TypeB_";
        }

        string lLogText = lSelectTutorialType + "Tutorial_WinCount:" + (pTutorialWinCnt + 1).ToString();
        _LogEvent(vPvPTutorial_BaseClear_ID_Count, lLogText, 1L);
    }

    public void LogQuestClearTodayPlayCount(int pQuestID)
    {
        // Only _AddPlayCount resets this counter at a date change. Before the first counted play
        // of a new day it still holds the last stored value.
        int lCurrentPlayCount = PlayerPrefs.GetInt(cTodayPlayCountPrefKey, 0);

        string lLogText = "Quest_Clear_PlayCount_" + pQuestID.ToString();
        Logger.LogWarning(string.Format("llogText:{0}, value :{1}", lLogText, lCurrentPlayCount));

        _LogEvent(vPvPQuest_Clear_Progress_ByPlay, lLogText, lCurrentPlayCount);
    }

    public void LogGameOverState(JumpPlayer.GameOverState pGameOverState)
    {
        // 대전결과를 로그로 남긴다.

        string lLogText = "GameOverState_" + pGameOverState.ToString();
        // The action embeds the enum member's name, so renaming a member of GameOverState changes
        // the reported action.
        _LogEvent(vPvPInGame_GameoverType, lLogText, 1L);
    }

    public void LogAccEquipPath(string pPath)
    {
        // The caller's path string is the entire action text.
        string lLogText = pPath;
        _LogEvent(vPvPAccessory_EquipPath, lLogText, 1L);
    }

    public void LogFriendMatch()
    {
        string lLogText = "FriendMatchCount:";
        _LogEvent(vPvPFriend_FriendlyMatch_Count, lLogText, 1L);
    }

    public void LogFriendInvite()
    {
        string lLogText = "FriendInviteCount:";
        _LogEvent(vPvPFriend_Invite_Count, lLogText, 1L);
    }

    public void LogEvalPopupClick()
    {
        string lLogText = "RatePopupClick:";
        _LogEvent(vPvPRatePopup_Click_Count, lLogText, 1L);
    }

    /// <summary>
    /// All free gold sources share the vPvPFreeGold_Path category, and the action names the source.
    /// A treasure box with id 3 and no state gives "FreeGold_Path_TreasureBox_3".
    /// </summary>
    public void LogFreeGoldPathShop()
    {
        string lLogText = vPvPFreeGold_Path_Shop;
        _LogEvent(vPvPFreeGold_Path, lLogText, 1L);
    }

    public void LogFreeGoldPathTreasureBox(int pID, string pState = "")
    {
        // pState is appended with no separator, so a caller that wants one must include it in the
        // state text.
        string lLogText = vPvPFreeGold_Path_TreasureBox + "_" + pID + pState;
        _LogEvent(vPvPFreeGold_Path, lLogText, 1L);
    }

    public void LogFreeGoldPathAdReward(string pType)
    {
        string lLogText = vPvPFreeGold_Path_AdVideo + "_" + pType;
        _LogEvent(vPvPFreeGold_Path, lLogText, 1L);
    }

    /// <summary>
    /// Diamonds use their own category, vPvPFreeDiamond_Path, so they are kept separate from the
    /// free gold sources.
    /// </summary>
    public void LogFreeDiamondPathOfferWall()
    {
        string lLogText = vPvPFreeDiamond_Path_Offerwall;
        _LogEvent(vPvPFreeDiamond_Path, lLogText, 1L);
    }

    public void LogFreeGoldPathFreeCharge()
    {
        string lLogText = vPvPFreeGold_Path_FreeCharge;
        _LogEvent(vPvPFreeGold_Path, lLogText, 1L);
    }

    public void LogUseGacha(int pID)
    {
        string lLogText = "GachaID_" + pID;
        _LogEvent(vPvPAccessory_Gacha_ID_Count, lLogText, 1L);
    }

    public void LogShopItem(JumpShopItemSpec pShopItemSpec)
    {
        // The action joins the shop prefix, the item index and the item type, for example
        // "ShopItem:7_<type>".
        string lLogText = vShopItemActionPrefix + pShopItemSpec.aItemIdx + "_" + pShopItemSpec.aItemType;

        _LogEvent(vShopItemCategory,
                  lLogText,
                  1L);
    }

    public void LogMoreGameButtonEvent()
    {
        // The prefix already ends with ":", so the default fields produce
        // "MoreGameButton:_Event:".
        string lLogText = vMoreGameButtonActionPrefix + "_" + vMoreGameButtonEventPostfix;

        _LogEvent(vMoreGameButtonCategory,
                  lLogText,
                  1L);
    }

    /// <summary>
    /// Every event goes through here. When GameConfig's balance seed is above 0, the action gets
    /// "_Balance" plus GameManager.main.aBalanceNo, while the label keeps the plain name. For
    /// example, "FriendMatchCount:" with balance 2 becomes action "FriendMatchCount:_Balance2" and
    /// label "FriendMatchCount:".
    /// </summary>
    private void _LogEvent(string pEventCategory, string pEventName, long pValue)
    {
        string lEventName = pEventName;
        if (GameConfig.get.aBalanceVariationSeed > 0)
        {
            // 밸런스 번호 기록
            lEventName += "_Balance" + GameManager.main.aBalanceNo;
        }

        string lEventLabel = pEventName;

        vGoogleAnalyticsV3.LogEvent(new EventHitBuilder().SetEventCategory(pEventCategory)
                                                         .SetEventAction(lEventName)
                                                         .SetEventLabel(lEventLabel)
                                                         .SetEventValue(pValue));
    }

    /// <summary>
    /// Raises the cumulative count and the daily count. The daily count is reset first if the last
    /// recorded play fell on another calendar day.
    /// </summary>
    private void _AddPlayCount()
    {

        // 누적 플레이 카운트 증가
        int lCurrentPlayCount = PlayerPrefs.GetInt(cPlayCountPrefKey, 0);
        lCurrentPlayCount++;
        PlayerPrefs.SetInt(cPlayCountPrefKey, lCurrentPlayCount);

        // 오늘 플레이 카운드 증가, 날짜가 다르면 초기화
        string lStrLastTodayPlay = PlayerPrefs.GetString(cSessionTodayPlayPrefKey, DateTime.Now.ToString());
        // On the first call there is no stored timestamp, so the default is now. The dates then
        // match and no reset happens.
        DateTime lLastTodayPlay = DateTime.Parse(lStrLastTodayPlay);

        // 날짜가 다르면 초기화
        if (lLastTodayPlay.Date != DateTime.Now.Date)
        {
            // The old timestamp must be compared before the new one is written below. Writing
            // first would make the dates always match, and the daily count would never reset.
            PlayerPrefs.SetInt(cTodayPlayCountPrefKey, 0);
        }

        // 오늘 플레이 시간 기록
        PlayerPrefs.SetString(cSessionTodayPlayPrefKey, DateTime.Now.ToString());

        // 오늘 플레이 카운트 증가
        int lCurrentTodayPlayCount = PlayerPrefs.GetInt(cTodayPlayCountPrefKey, 0);
        lCurrentTodayPlayCount++;
        PlayerPrefs.SetInt(cTodayPlayCountPrefKey, lCurrentTodayPlayCount);
    }

    /// <summary>
    /// Counts a login day at most once per calendar day. A missing timestamp key means no day has
    /// been recorded yet, so the first call always counts.
    /// </summary>
    private void _LogDayCount()
    {
        Logger.Log("[GA] aBalanceNo=" + GameManager.main.aBalanceNo);


        // 한번 로그남긴 경우 로그를 남기지 않는다.
        if (PlayerPrefs.HasKey(cSessionDayPrefKey) == true)
        {
            // 한번 게임을 접속한 경우 같은 날짜라면 로그를 남기지 않는다
            string lStrLastLoginTime = PlayerPrefs.GetString(cSessionDayPrefKey, DateTime.Now.ToString());
            DateTime lLastLoginSession = DateTime.Parse(lStrLastLoginTime);

            // 접속한 날짜가 다르면 로그를 남기고 아니면 건너뛴다.
            if (lLastLoginSession.Date == DateTime.Now.Date)
            {
                return;
            }
        }

        // 마지막 접속시간 기록
        PlayerPrefs.SetString(cSessionDayPrefKey, DateTime.Now.ToString());

        //     DayCount 로그를 위해 각 게임의 접속 날짜를 기록한다.
        int lCurrentDayCount = PlayerPrefs.GetInt(cDayCountPrefKey, 0);
        lCurrentDayCount++;
        PlayerPrefs.SetInt(cDayCountPrefKey, lCurrentDayCount);




        //게임의 각 접속시 01일, 02일 -> 30일까지 체크하여 리텐션 밴치를 구한다.
        int lPlayDay = GameManager.main.vUserData.aPlayDay;

        // The day count is still stored past the limit, but nothing is logged after day 30. For
        // example, day count 31 returns here.
        if (lCurrentDayCount > cDayCountLimit)
        {
            return;
        }

        _LogDayCount_Remaining(lPlayDay, lCurrentDayCount);

    }

    /// <summary>
    /// The buckets are cumulative: each range whose bound is above pPlayDay logs one event. With
    /// pPlayDay 5 and day count 4, the In_7, In_15 and In_30 events are sent, each as
    /// "..._4_Times", and the 1, 2 and 3 day events are skipped.
    /// </summary>
    private void _LogDayCount_Remaining(int pPlayDay, int pDayCount)
    {
        // 1일차 이하 인 유저 -> 로그1
        if (pPlayDay < 1)
        {
            string lDayRangeCountLogText = vDayCountDayRangeCountActionPrefix_1 + pDayCount.ToString() + vDayCountDayRangeCountActionPostfix;
            Logger.Log("[GA] lDayRangeCountLogText=" + lDayRangeCountLogText);
            _LogEvent(vDayCountCategory, lDayRangeCountLogText, 1L);
        }

        // 2일차 이하 인 유저 -> 로그1, 로그2
        if (pPlayDay < 2)
        {
            string lDayRangeCountLogText = vDayCountDayRangeCountActionPrefix_2 + pDayCount.ToString() + vDayCountDayRangeCountActionPostfix;
            Logger.Log("[GA] lDayRangeCountLogText=" + lDayRangeCountLogText);
            _LogEvent(vDayCountCategory, lDayRangeCountLogText, 1L);
        }

        // 3일차 이하 인 유저 -> 로그1, 로그2, 로그3
        if (pPlayDay < 3)
        {
            string lDayRangeCountLogText = vDayCountDayRangeCountActionPrefix_3 + pDayCount.ToString() + vDayCountDayRangeCountActionPostfix;
            Logger.Log("[GA] lDayRangeCountLogText=" + lDayRangeCountLogText);
            _LogEvent(vDayCountCategory, lDayRangeCountLogText, 1L);
        }

        // 7일차 이하 인 유저 -> 로그1, 로그2, 로그3, 로그7
        if (pPlayDay < 7)
        {
            string lDayRangeCountLogText = vDayCountDayRangeCountActionPrefix_7 + pDayCount.ToString() + vDayCountDayRangeCountActionPostfix;
            Logger.Log("[GA] lDayRangeCountLogText=" + lDayRangeCountLogText);
            _LogEvent(vDayCountCategory, lDayRangeCountLogText, 1L);
        }

        // 15일차 이하 인 유저 -> 로그1, 로그2, 로그3, 로그7, 로그15
        if (pPlayDay < 15)
        {
            string lDayRangeCountLogText = vDayCountDayRangeCountActionPrefix_15 + pDayCount.ToString() + vDayCountDayRangeCountActionPostfix;
            Logger.Log("[GA] lDayRangeCountLogText=" + lDayRangeCountLogText);
            _LogEvent(vDayCountCategory, lDayRangeCountLogText, 1L);
        }

        // 30일차 이하 인 유저 -> 로그1, 로그2, 로그3, 로그7, 로그15, 로그30
        if (pPlayDay < cDayCountLimit)
        {
            string lDayRangeCountLogText = vDayCountDayRangeCountActionPrefix_30 + pDayCount.ToString() + vDayCountDayRangeCountActionPostfix;
            Logger.Log("[GA] lDayRangeCountLogText=" + lDayRangeCountLogText);
            _LogEvent(vDayCountCategory, lDayRangeCountLogText, 1L);
        }
    }
}

/// <summary>
/// Platform profile used for bots. Identity values are fixed, empty or null, and the login, invite
/// and logout methods have empty bodies.
/// </summary>
public class GameBot : MonoBehaviour, IGamePlatformProtocol
{
    /// <summary>
    /// Base URLs for profile images. GetProfileImageURL picks one according to the connected
    /// server.
    /// </summary>
    public string vDevelopUrl = "https://dev.gameprofile.example/portrait/";
    public string vLiveUrl = "https://live.gameprofile.example/portrait/";

    public GamePlatformProtocol.PLATFORM_TYPE aPlatformType
    {
        get { return GamePlatformProtocol.PLATFORM_TYPE.BOT; }
    }

    public string aProvider
    {
        get { return "Bot"; }
    }

    public string aLoginId
    {
        get { return string.Empty; }
    }

    public string aNickname
    {
        get { return string.Empty; }
    }

    public string aLocale
    {
        get { return string.Empty; }
    }

    public List<string> aFriends
    {
        // Returns null rather than an empty list, so callers that iterate the friends list must
        // check for null.
        get { return null; }
    }

    public string aAccessToken
    {
        get { return string.Empty; }
    }

    public string aAccessTokenSecret
    {
        get { return string.Empty; }
    }

    public override string ToString()
    {
        return "BOT";
    }

    /// <summary>
    /// The body is empty and pResult is never invoked. Code that waits for this callback gets no
    /// response from the bot platform.
    /// </summary>
    public void OnLogin(GamePlatformProtocol.OnResponseDelegate pResult)
    {
    }

    public void OnInvite(GamePlatformProtocol.OnResponseDelegate pResult)
    {
    }

    public void OnLogout(GamePlatformProtocol.OnResponseDelegate pResult)
    {
    }

    /// <summary>
    /// Returns an empty string when pProfileUrl is null or empty. Otherwise it returns the live
    /// base when the connection server is PVPLive and the development base for any other server,
    /// followed by the profile url and ".png". pUserId does not affect the result.
    /// </summary>
    public string GetProfileImageURL(string pUserId, string pProfileUrl)
    {
        if (string.IsNullOrEmpty(pProfileUrl))
        {
            return string.Empty;
        }

        if (GameManager.main.vHttpNetwork.vConnectionServer == GameHttpNetwork.ConnectionServer.PVPLive)
        {
            return vLiveUrl + pProfileUrl + ".png";
        }
        else
        {
            return vDevelopUrl + pProfileUrl + ".png";
        }
    }
}

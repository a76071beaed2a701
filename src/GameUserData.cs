/*
 * Keeps the signed-in player's client-side state as a Unity component: currency, characters,
 * accessories, channels, daily and box rewards, gifts, free rewards, tutorials, friends and
 * quests. Server responses arrive as Dictionary<string, object> trees and are parsed by the
 * OnRecv, Set and Update methods into small nested classes. Those objects sit in dictionaries
 * keyed by server ids, which the getters query for UI decisions. Per-account values go to
 * PlayerPrefs through helpers that prefix keys with vManager.aAccountPrefPrefix, so vManager must
 * be assigned before Awake runs. Time checks compare stored UTC values with the device's current
 * UTC clock.
 */
using System.Collections.Generic;
using LibShare;
using System.Linq;
using System;
using UnityEngine;

/// <summary>
/// The nested classes read the clock and the tutorial state through GameManager.main.vUserData and
/// GameManager.main rather than through a reference to an outer instance.
/// </summary>
public class GameUserData : MonoBehaviour
{
    #region BoxReward
    /// <summary>
    /// State of one box-reward line: which line it is, the box position it has reached, the index
    /// last received, the UTC end of its cooldown and an ad flag. A box can be claimed when the
    /// cooldown is over and the received index lags behind the line index.
    /// </summary>
    public class GameBoxRewardData
    {
        public byte vLineID;

        public short vLineIdx;

        public short vReceivedIdx;

        /// <summary>
        /// Every parser in this file converts the server string with ToUniversalTime before storing
        /// it here, so it is compared directly against aServerUTCTime.
        /// </summary>
        public DateTime vCooltime;

        /// <summary>
        /// Stored and replaced by the update methods below, but none of this class's properties
        /// read it.
        /// </summary>
        public byte vWatchAd;

        public GameBoxRewardData(byte pID, short pIdx, short pRecevedIdx, DateTime pCoolTime, byte pWatchAd)
        {
            vLineID = pID;
            vLineIdx = pIdx;
            vReceivedIdx = pRecevedIdx;
            vCooltime = pCoolTime;
            vWatchAd = pWatchAd;
        }

        /// <summary>
        /// True while the cooldown end is still in the future. If the current box was already
        /// received (indexes equal) and the tutorial manager reports the treasure-box-open step as
        /// clear, the cooldown is ignored. Example: end 10:05, now 10:00, indexes 3 and 2 gives
        /// true; with indexes 3 and 3 and the tutorial flag set it gives false. An end time equal
        /// to now already counts as over.
        /// </summary>
        public bool aIsCoolTime
        {
            get
            {
                DateTime lTimeUTC = GameManager.main.vUserData.aServerUTCTime;
                if ((vCooltime - lTimeUTC).TotalSeconds > 0)
                {
                    if (vReceivedIdx == vLineIdx)
                    {
                        if (GameManager.main.vTutorialMgr.aIsClearTreasureBoxOpen == true)
                            return false;
                    }

                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Needs both an expired cooldown and a received index that differs from the line index.
        /// After UpdateBoxRewardDataDate makes the two equal, this stays false until a list or
        /// start response brings a different received index.
        /// </summary>
        public bool aCanReceiveReward
        {
            get
            {
                if (!aIsCoolTime && vReceivedIdx != vLineIdx)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// The remaining minutes are divided by the configured per-minute rate, rounded up and
        /// floored at 1. Example: 25 minutes left at a rate of 10 gives CeilToInt(2.5) = 3. An
        /// expired cooldown gives a zero or negative quotient, which Max lifts to 1.
        /// </summary>
        public int aSkipCost
        {
            get
            {
                DateTime lTimeUTC = GameManager.main.vUserData.aServerUTCTime;

                // 박스를 열 수 있는 시간
                TimeSpan lLastBoxOpenTimeSpan = vCooltime - lTimeUTC;
                // The TimeSpan is taken in float minutes before dividing, so partial minutes still
                // count toward the cost.
                int lSkipCost = Mathf.CeilToInt((float)lLastBoxOpenTimeSpan.TotalMinutes / GameConfig.@get.aTreasureBoxSkipCostPerMin);
                return Mathf.Max(lSkipCost, 1);
            }
        }

        /// <summary>
        /// The reward id comes from the pattern table for this line at the current position, so
        /// aImgPrefabID and aBoxName both change whenever vLineIdx advances.
        /// </summary>
        public int aBoxRewardID
        {
            get
            {
                return CSVTableSingleton<JumpBoxRewardPatternSpecTable>.@get.GetLineRewardID(vLineID, vLineIdx);
            }
        }

        public int aImgPrefabID
        {
            get
            {
                // Assumes the spec table has an entry for aBoxRewardID, since the returned spec is
                // dereferenced directly.
                JumpBoxRewardSpec lBoxRewardSpec = CSVTableSingleton<JumpBoxRewardSpecTable>.@get.GetSpec(aBoxRewardID);
                return lBoxRewardSpec.aBoxPrefabId;
            }
        }

        public string aBoxName
        {
            get
            {
                JumpBoxRewardSpec lBoxRewardSpec = CSVTableSingleton<JumpBoxRewardSpecTable>.@get.GetSpec(aBoxRewardID);
                return lBoxRewardSpec.GetBoxNameString();
            }
        }

        /// <summary>
        /// Box 유저 데이터 갱신.
        /// </summary>
        public void UpdateBoxRewardDataDate(short pIdx, DateTime pCoolTime, byte pWatchAd)
        {
            // Runs after a reward is taken. The line moves to pIdx and the received index is set
            // to the same value, which turns aCanReceiveReward false until the server reports
            // another received index.
            vLineIdx = pIdx;
            vReceivedIdx = vLineIdx;
            vCooltime = pCoolTime;
            vWatchAd = pWatchAd;
        }

        /// <summary>
        /// Box 보상을 얻음.
        /// </summary>
        public void UpdateBoxRewardReceiveData(short pRecevedIdx, DateTime pCoolTime)
        {
            // Only the received index and cooldown change while vLineIdx is kept. Passing an index
            // that differs from vLineIdx makes the box claimable as soon as the new cooldown ends.
            vReceivedIdx = pRecevedIdx;
            vCooltime = pCoolTime;
        }

        public void UpdateWatchAdFlag(DateTime pCoolTime, byte pWatchAd)
        {
            // The ad flow changes only the cooldown and flag. The indexes stay as they were, so
            // the claim state then depends on the new cooldown alone.
            vCooltime = pCoolTime;
            vWatchAd = pWatchAd;
        }
    }
    #endregion BoxReward

    #region Gift
    /// <summary>
    /// One pending gift, stored in mDictGiftData under its gsn.
    /// </summary>
    public class GiftData
    {
        public int gsn;
        public string senderNickname;
        public string gift_msg;
        public int type;                //1: 젬, 2:아이템, 3:밥
        public int type_var;
        public int count;

        public GiftData(int pGSN, string pNickname, string pGiftMsg, int pType, int pType_var, int pCount)
        {
            gsn = pGSN;
            senderNickname = pNickname;
            gift_msg = pGiftMsg;
            type = pType;
            type_var = pType_var;
            count = pCount;
        }
    }
    #endregion 

    #region GameFreeRewardData
    /// <summary>
    /// One free-reward slot, keyed by rewardType in mDictFreeReward. Whether it is available
    /// depends only on time.
    /// </summary>
    public class GameFreeRewardData
    {
        public enum FREE_REWARD_TYPE
        {
            FREE = 0,           // 프리보상
            AD_MOVIE = 1,       // 광고보면 한번더.
            OFFER_WALL = 2,     // OfferWall
            FACEBOOK_LOGIN = 3, // 페이스북 로긴
            FACEBOOK_SHARE = 4, // 페이스북 공유
            AD_MOVIE_AGAIN = 5, // 광고보면 한번더 두번째
        }

        public FREE_REWARD_TYPE rewardType;
        public int todayCount;
        public DateTime nextRewardTime;

        public GameFreeRewardData(int pType, int pTodayCount, DateTime pNextRewardTime)
        {
            // The int is cast without a range check, so a value outside the listed members becomes
            // an unnamed enum value and is still used as a dictionary key.
            rewardType = (FREE_REWARD_TYPE)pType;
            todayCount = pTodayCount;
            nextRewardTime = pNextRewardTime;
        }

        /// <summary>
        /// The reward is available once nextRewardTime is no longer in the future, with equality
        /// counting as available. todayCount plays no part in this check.
        /// </summary>
        public bool IsAvailableReward()
        {
            DateTime lTimeUTC = GameManager.main.vUserData.aServerUTCTime;
            if ((nextRewardTime - lTimeUTC).TotalSeconds > 0)
            {
                return false;
            }

            return true;
        }

        public string GetRewardRemainingTimeString(long pTimeZoneOffset = 0)
        {
            // The offset is taken in milliseconds and subtracted. The default of 0 formats the
            // stored UTC time unchanged.
            System.DateTime lTime = this.nextRewardTime.AddMilliseconds(-1 * pTimeZoneOffset);
            return StringBuilderUtil.@get.GetRemainTimeString(lTime);
        }
    }
    #endregion GameFreeRewardData

    #region GameUserTutorialData
    /// <summary>
    /// Holds a tutorial's clear status. OnRecvTutorialList sets only aClear_Status, because the
    /// clear id is used as the key in mSpec instead.
    /// </summary>
    public class GameTutorialData
    {
        public int aTutorialClearID = 0; //TUTORIAL_ID
        public int aClear_Status = 0;
    }
    #endregion GameUserTutorialData

    #region Acc
    /// <summary>
    /// One owned accessory, parsed from a server row. Missing keys or non-numeric values throw
    /// here, and aSpec is null when the table has no entry for the id, which AddUserAcc checks.
    /// </summary>
    public class GameUserAcc
    {
        public long aAccSN;
        public int aAccId;
        public DateTime aCreateDate;
        public JumpAccSpec aSpec;

        public GameUserAcc(Dictionary<string, object> pInfo)
        {
            aAccSN = long.Parse(pInfo["acc_sn"].ToString());
            aAccId = int.Parse(pInfo["acc_id"].ToString());
            // A date string without an offset is parsed with Kind Unspecified, and ToUniversalTime
            // then treats it as device-local time before converting it.
            aCreateDate = DateTime.Parse(pInfo["create_date"].ToString()).ToUniversalTime();
            aSpec = CSVTableSingleton<JumpAccSpecTable>.@get.GetSpec(aAccId);
        }
    }
    #endregion

    #region Channel
    /// <summary>
    /// Per-channel progress. Channel numbers start at 0, while map spec numbers start at 1.
    /// </summary>
    public class GameUserChannel
    {
        public int vChannel;
        public int vWin;
        public int vOpen;
        public int vReward;
        public JumpMapSpec vJumpMapSpec;

        public void Init(Dictionary<string, object> pInfo)
        {
            vChannel = int.Parse(pInfo["channel"].ToString());
            vWin = int.Parse(pInfo["win"].ToString());
            vOpen = int.Parse(pInfo["open"].ToString());
            vReward = int.Parse(pInfo["recv_reward"].ToString());
            // The spec number is the channel plus one, which matches aPVPChannel = aSpecNo - 1 in
            // SetPlayerJumpMap. For example, channel 2 reads spec 3.
            vJumpMapSpec = JumpMapSpecTable.@get.FindSpec(vChannel + 1);
            if (vJumpMapSpec == null)
            {
                Logger.LogError("Init - not found JumpMapSpecTable - spec no - " + (vChannel + 1) + " - " + this);
            }
            // open_condition_channel  이 0 인 채널. First_Start,  0 보다 큰 채널. UnLock 이벤트 맵
            // MEMO : Spec 변경으로 인해 예외처리가 추가적으로 필요함.
            if (vJumpMapSpec != null && vJumpMapSpec.aOpenConditionChannel <= 0 )
            {
                // A channel whose open condition is 0 or less is forced to opened and rewarded
                // whatever the server sent, so it never shows up in GetCanRecvRewardChannel. When
                // the spec is missing, this override is skipped and the server values are kept.
                vOpen = 1;
                vReward = 1;
            }
        }

        /// <summary>
        /// Copies only win, open and reward. The target keeps its own vChannel and vJumpMapSpec, so
        /// references to it held elsewhere see the new values.
        /// </summary>
        public void CopyFrom(GameUserChannel pGameUserChannel) 
        {
            vWin = pGameUserChannel.vWin;
            vOpen = pGameUserChannel.vOpen;
            vReward = pGameUserChannel.vReward;
        }

        public void Log()
        {
            Logger.Log("channel - " + vChannel + " - win - " + vWin + " - open - "
               + vOpen + " - open value - " + (vJumpMapSpec != null ? vJumpMapSpec.aOpenConditionValue.ToString() : "null"));
        }

        /// <summary>
        /// Init parses four required keys, so a dictionary missing any of them throws here rather
        /// than producing a partial object.
        /// </summary>
        public static GameUserChannel GetInstance(Dictionary<string, object> pInfo)
        {
            GameUserChannel lGameUserChannel = new GameUserChannel();
            lGameUserChannel.Init(pInfo);
            return lGameUserChannel;
        }
    }
    #endregion

    #region DailyReward
    /// <summary>
    /// One attendance day, keyed by vDayCount in aDailyRewardDict.
    /// </summary>
    public class GameUserDailyReward
    {
        public int vDayCount;
        public int vReward;
        public int vReceived;
        public DateTime vRecvDate;
        public int vRewardType;
        public int vHighlightType;

        public void Init(Dictionary<string, object> pInfo)
        {
            vDayCount = int.Parse(pInfo["day_count"].ToString());
            vReward = int.Parse(pInfo["reward"].ToString());
            vReceived = int.Parse(pInfo["received"].ToString());
            vRecvDate = DateTime.Parse(pInfo["recv_date"].ToString()).ToUniversalTime();
            // reward_type and highlight are optional. When they are absent, the fields keep their
            // default of 0.
            if (pInfo.ContainsKey("reward_type") == true)
                vRewardType = int.Parse(pInfo["reward_type"].ToString());
            if (pInfo.ContainsKey("highlight") == true)
                vHighlightType = int.Parse(pInfo["highlight"].ToString());
        }

        public void Log()
        {
            Logger.Log("dailyReward - " + vDayCount + " - reward - " + vReward + " - recv - "
               + vReceived + " - " + vRecvDate);
        }

        public static GameUserDailyReward GetInstance(Dictionary<string, object> pInfo)
        {
            GameUserDailyReward lGameUserDailyReward = new GameUserDailyReward();
            lGameUserDailyReward.Init(pInfo);
            return lGameUserDailyReward;
        }

        /// <summary>
        /// Any non-zero value counts as received.
        /// </summary>
        public bool IsRewardRecv()
        {
            if (this.vReceived == 0)
                return false;
            return true;
        }

        public DateTime GetNextCheckTime()
        {
            // Adds one day and drops the time of day, giving the midnight after the receive date.
            // Example: a receive time of 15:30 on day N gives 00:00 on day N+1. The resulting
            // DateTime has Kind Unspecified, and because OnRecvDailyRewardData shifts vRecvDate by
            // the zone offset, this midnight is in that shifted clock.
            DateTime lDate = this.vRecvDate.AddDays(1);
            return new DateTime(lDate.Year, lDate.Month, lDate.Day, 0, 0, 0);
        }
    }
    #endregion

    #region User

    #region Character
    /// <summary>
    /// An owned character. vJumpCharacter stays null when AddCharacter finds no spec for the
    /// character number.
    /// </summary>
    public class GameUserCharacter
    {
        public long vGSN;
        public string vUserID;
        public DateTime vCreateDate;
        public DateTime vCreateDateLocal;
        public JumpCharacter vJumpCharacter;
    }

    #endregion

    #region Friend
    public class GameUserFriend
    {
        public enum ERELATION_STATUS
        {
            Request = 0,
            Following,
            Reject,
        }

        /// <summary>
        /// The order must match the ERELATION_STATUS values 0, 1 and 2, because
        /// GetRelationStatusString indexes this array with the cast enum. An enum member without a
        /// string would throw IndexOutOfRangeException.
        /// </summary>
        static string[] cRelationStatus = { "request", "following", "reject" };

        public static string GetRelationStatusString(ERELATION_STATUS pStatus)
        {
            return cRelationStatus[(int)pStatus];
        }

        public string vUserID;
        public string vNickname;
        public string vLocale;
        public string vProfileImageURL;
        public string vPlatform;
        public string vPlatformID;
        public bool vPlatformFriend;
        public int vWin;
        public int vLose;
        public int vDraw;
        /// <summary>
        /// The raw server string is kept. _GetPlayerFriend compares it with the strings above using
        /// case-sensitive Equals.
        /// </summary>
        public string vRelationStatus;
        public DateTime vFollowingDate;
        public DateTime vLoginDate;
        public bool vOnline;
    }
    #endregion

    #region Quest
    public class GameUserQuest
    {
        public int aId;
        public int aCurrentCount;
        public int aCompleted;          // 1: 목표를 달성해서 보상을 받을 수 있음 
        public int aCompleteCount;      // 0: default
        public int aOptionalData;
        public int aCompleteGoal;
        public int aType;               // 1: 일일
        public int aCategory;           // 2: 업적
        public int aRewarded;           // 0 or 1
        /// <summary>
        /// _BindGmaeUserData sets this to 1 when not completed, 2 when completed and rewarded, and
        /// 0 when completed but not yet rewarded.
        /// </summary>
        public int aSortOrder;          // 2: 습득 가능, 1: 달성 불가능, 0 : 달성 완료

        public bool aCanReceiveReward
        {
            // A reward can be claimed when the completed flag is at least 1 and the rewarded flag
            // is still below 1.
            get { return aCompleted >= 1 && aRewarded < 1; }
        }
        /// <summary>
        ///  Quest Cell 에 표시될 텍스트
        /// </summary>
        public static string GetDescText(GameUserQuest pGameUserQuest)
        {
            // Only the AccumHeight branch changes the returned text: it substitutes the player's
            // own goal into {0} of the localized description. Every other type returns the
            // localized text unformatted.
            JumpQuestSpec lJumpQuestSpec = CSVTableSingleton<JumpQuestSpecTable>.@get.GetSpec(pGameUserQuest.aId);
            int lMaxConditionCount = lJumpQuestSpec.aConditionCount;
            string lQuestDesc = LocalizingTable.@get.GetLocalizingText(CSVTableSingleton<JumpQuestSpecTable>.@get.GetDescLocalizingKey(lJumpQuestSpec.aId));

            if (lJumpQuestSpec.aType == JumpQuestSpec.QuestType.UpdateCharacter 
                || lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumAchieveHeight
                || lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumReward)
            {
                lMaxConditionCount = lJumpQuestSpec.aConditionMins[0];
            }
            else if (lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumHeight)
            {
                lMaxConditionCount = pGameUserQuest.aCompleteGoal;
                lQuestDesc = string.Format(lQuestDesc, lMaxConditionCount);
            }

            return lQuestDesc;
        }

        /// <summary>
        /// Quest CurrentCount/Condition String
        /// </summary>
        public static string GetProgressText(GameUserQuest pGameUserQuest, string pColorValue = "")
        {
            // Picks the current and max values by quest type. UpdateCharacter, AccumAchieveHeight
            // and AccumReward use aOptionalData against the spec's first condition minimum.
            // AccumHeight uses aOptionalData against the player's own aCompleteGoal. All other
            // types use aCurrentCount against the spec's condition count.
            JumpQuestSpec lJumpQuestSpec = CSVTableSingleton<JumpQuestSpecTable>.@get.GetSpec(pGameUserQuest.aId);

            int lCurrentCount = pGameUserQuest.aCurrentCount;
            int lMaxConditionCount = lJumpQuestSpec.aConditionCount;

            if (lJumpQuestSpec.aType == JumpQuestSpec.QuestType.UpdateCharacter 
                || lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumAchieveHeight
                || lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumReward)
            {
                lCurrentCount = pGameUserQuest.aOptionalData;
                lMaxConditionCount = lJumpQuestSpec.aConditionMins[0];
            }
            else if (lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumHeight)
            {
                lCurrentCount = pGameUserQuest.aOptionalData;
                lMaxConditionCount = pGameUserQuest.aCompleteGoal;
            }

            // A completed quest shows full progress even when its count is lower, and a count
            // above the goal is capped. Example: 7 of 5 shows 5/5.
            if (lCurrentCount > lMaxConditionCount || pGameUserQuest.aCompleted >= 1)
            {
                lCurrentCount = lMaxConditionCount;
            }

            bool lIsComma = false;

            // Only the two accumulated types get thousands separators from GetNumberComma. The
            // rest use plain ToString.
            if (lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumAchieveHeight
              || lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumReward)
            {
                lIsComma = true;
            }

            string lStartColor = string.Empty;
            string lEndColor = string.Empty;
            if (!string.IsNullOrEmpty(pColorValue))
            {
                lStartColor = pColorValue;
                lEndColor = "</color>";
            }

            // Placeholder order is current, slash, start tag, max, end tag, so a color wraps only
            // the max part. Example: 3 of 5 with a tag passed gives 3/ followed by the tag, 5 and
            // </color>. With no color, both tags are empty.
            return string.Format("{0}/{2}{1}{3}", !lIsComma ? lCurrentCount.ToString() : StringBuilderUtil.@get.GetNumberComma(lCurrentCount),
                !lIsComma ? lMaxConditionCount.ToString() : StringBuilderUtil.@get.GetNumberComma(lMaxConditionCount),
                lStartColor, lEndColor);
        }

        /// <summary>
        /// Quest CurrentCount/Condition Value
        /// </summary>
        public static float GetProgressValue(GameUserQuest pGameUserQuest)
        {
            // Uses the same value selection and capping as GetProgressText but returns a fraction.
            // Example: 3 of 5 gives 0.6, and a completed quest gives 1. A zero max gives NaN or
            // infinity instead of an exception, because the division is done in float.
            JumpQuestSpec lJumpQuestSpec = CSVTableSingleton<JumpQuestSpecTable>.@get.GetSpec(pGameUserQuest.aId);

            int lCurrentCount = pGameUserQuest.aCurrentCount;
            int lMaxConditionCount = lJumpQuestSpec.aConditionCount;

            if (lJumpQuestSpec.aType == JumpQuestSpec.QuestType.UpdateCharacter 
                || lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumAchieveHeight
                || lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumReward)
            {
                lCurrentCount = pGameUserQuest.aOptionalData;
                lMaxConditionCount = lJumpQuestSpec.aConditionMins[0];
            }
            else if (lJumpQuestSpec.aType == JumpQuestSpec.QuestType.AccumHeight)
            {
                lCurrentCount = pGameUserQuest.aOptionalData;
                lMaxConditionCount = pGameUserQuest.aCompleteGoal;
            }

            if (lCurrentCount > lMaxConditionCount || pGameUserQuest.aCompleted >= 1)
            {
                lCurrentCount = lMaxConditionCount;
            }

            return (float)lCurrentCount / (float)lMaxConditionCount;
        }
    }

    #endregion

    #region ConflictInfo

    /// <summary>
    /// Summary of one account's holdings: id, nickname, gold, combined diamonds, and character and
    /// accessory counts. The server's conflict_info and aGameUserOriginInfo each build one, so the
    /// two accounts can be compared.
    /// </summary>
    public class GameUserConflictInfo
    {
        public string vId;
        public string vNickname;
        public long vGold;
        public long vDiamond;
        public int vCharCount;
        public int vAccCount;

        Dictionary<string, object> vInfo;

        public GameUserConflictInfo(Dictionary<string, object> pInfo)
        {
            vInfo = pInfo;
            vId = vInfo["id"].ToString();
            vNickname = vInfo["nickname"].ToString();
            // Gold is parsed as int before widening to long. The diamond figure is the sum of the
            // free and paid amounts.
            vGold = int.Parse(vInfo["gold"].ToString());
            vDiamond = int.Parse(vInfo["diamond"].ToString()) + int.Parse(vInfo["pay_diamond"].ToString());
            // Only the list lengths are kept, so the elements' contents never matter.
            List<object> lChars = (List<object>)pInfo["characters"];
            vCharCount = lChars.Count;
            List<object> lAccs = (List<object>)pInfo["accessories"];
            vAccCount = lAccs.Count;

            Log();
        }

        void Log()
        {
            Logger.Log("GameUserConflictInfo - nick -" + vNickname + " - gold - " + vGold + " - dia - "
                + vDiamond + " - char cnt - " + vCharCount + " - acc cnt - " + vAccCount);
        }

    }

    #endregion

    public delegate void OnUpdateBestHeightDelegate(int pBestHeight);

    #endregion

    #region private
    /// <summary>
    /// Every key here goes through the Get/Set/Reset pref helpers, so the stored name is the
    /// account prefix plus this text. cCharAccOpenPrefKey additionally gets a character spec number
    /// appended.
    /// </summary>
    static readonly string cGameStartTimePrefKey = "GameStartTime";
    static readonly string cEvaluationStarPrefKey = "EvaluationStar";
    static readonly string cCharUpgradeOfferPrefKey = "CharUpgradeOffer";
    static readonly string cAccOfferPrefKey = "AccOffer";
    static readonly string cLoseOfferPrefKey = "LoseOffer";
    static readonly string cCharacterSpecNamePrefKey = "CharacterSpecName";
    static readonly string cPlayerCharacterPrefKey = "PlayerCharacterNo";
    static readonly string cPlayerJumpMapPrefKey = "PlayerJumpMap";
    static readonly string cOldGiftGSNPrefKey = "OldGiftGSN";
    static readonly string cCharAccOpenPrefKey = "CharAccOpen";

    #endregion private

    #region 공통

    public int aTutorialGold;
    public int aTutorialDiamond;
    public int aTutorialAcc;
    /// <summary>
    /// Set to the SN of the last accessory in a tutorial gacha reward list.
    /// </summary>
    public long mEquipTargetSrl;
    /// <summary>
    /// The callback passed to SendTutorialPacket. It is stored so that later box-animation lambdas
    /// can call it, and it is cleared right after it runs. A second send before the response
    /// arrives replaces it.
    /// </summary>
    private Action mTutorialDelegate;

    /// <summary>
    /// background, inGame, endGame, popup 등.
    /// </summary>
    public GameManager vManager;
    /// <summary>
    /// The character number used when no pref is stored for the account.
    /// </summary>
    public int vDefaultPlayerCharacter = 1001;
    /// <summary>
    /// The map name used when the pref is absent, and by SetPlayerJumpMap whenever it is given a
    /// null spec.
    /// </summary>
    public string vDefaultPlayerJumpMapName = "MagicTree";
    /// <summary>
    /// Cleared by UpdateQuestReset the first time it raises the quest reset flag.
    /// </summary>
    public bool aFirstAppPlay = true;

    #region MyRegion
    public void LoadUserFBData()
    {
        // Reads a device-wide key, not an account-prefixed one, so it records which account last
        // owned the shared prompt counters.
        mMemberId = PlayerPrefs.GetString(cMemberId, string.Empty);
        mGameUserFB = new GameUserFB();

        // When a different account stored the id, both prompt counters are reset and written back
        // before the new guid is saved. An empty id only saves the guid, and a matching id changes
        // nothing. Load runs afterwards in every case and therefore reads the reset values after
        // an account switch.
        if (!string.IsNullOrEmpty(mMemberId) && !mMemberId.Equals(vManager.aAccountGuid))
        {
            mGameUserFB.Reset();
            PlayerPrefs.SetString(cMemberId, vManager.aAccountGuid);
        }
        else if (string.IsNullOrEmpty(mMemberId))
        {
            PlayerPrefs.SetString(cMemberId, vManager.aAccountGuid);
        }

        // mGameUserFB is created only in this method, so it must run before IsShowLoginView,
        // IsShowShareView or the increment methods are used.
        mGameUserFB.Load();
    }

    public bool IsShowLoginView()
    {
        return mGameUserFB.IsShowLoginView;
    }

    public bool IsShowShareView()
    {
        return mGameUserFB.IsShowShareView;
    }

    public void IncrementLoginViewCount()
    {
        mGameUserFB.IncrementLoginViewCount();
    }

    public void IncrementShareViewCount()
    {
        mGameUserFB.IncrementShareViewCount();
    }

    /// <summary>
    /// Counts, per day, how often the login and share prompts were shown. Its PlayerPrefs keys
    /// carry no account prefix and are shared by every account on the device.
    /// </summary>
    private class GameUserFB
    {
        public int aLoginViewCount;
        public DateTime aLoginViewDate;
        public int aShareViewCount;
        public DateTime aShareViewDate;

        public bool IsShowLoginView
        {
            get
            {
                // Compares only the calendar day of the stored date with the device's
                // DateTime.Today. A different day resets the counter, writes prefs, and returns
                // true from inside this getter.
                DateTime lLoginViewDate = new DateTime(aLoginViewDate.Year, aLoginViewDate.Month, aLoginViewDate.Day);
                if (lLoginViewDate.Equals(DateTime.Today) == false)
                {
                    ResetLoginViewInfo();
                    return true;
                }
                else
                {
                    // On the same day, the elapsed time is aServerZoneTime minus the stored stamp.
                    // Under 2 hours hides the prompt. Otherwise it shows while fewer than 3
                    // showings were counted. Example: two showings, the last one 3 hours ago,
                    // gives true; after a third, it stays false until the day changes.
                    TimeSpan lSpan = new TimeSpan(GameManager.main.vUserData.aServerZoneTime.Ticks - aLoginViewDate.Ticks);

                    if (lSpan.TotalHours < 2)
                        return false;
                    else
                        return (cMaxLoginViewCount > aLoginViewCount);
                }
            }
        }

        public bool IsShowShareView
        {
            get
            {
                // Uses the same rules as IsShowLoginView, with the share counter, the share date
                // and cMaxShareViewCount.
                DateTime lShareViewDate = new DateTime(aShareViewDate.Year, aShareViewDate.Month, aShareViewDate.Day);
                if (lShareViewDate.Equals(DateTime.Today) == false)
                {
                    ResetShareViewInfo();
                    return true;
                }
                else
                {
                    TimeSpan lSpan = new TimeSpan(GameManager.main.vUserData.aServerZoneTime.Ticks - aShareViewDate.Ticks);

                    if (lSpan.TotalHours < 2)
                        return false;
                    else
                        return (cMaxShareViewCount > aShareViewCount);
                }
            }
        }

        /// <summary>
        /// Both counters and dates are read from prefs into memory. The Show getters rely on these
        /// values.
        /// </summary>
        public void Load()
        {
            LoadLoginViewInfo();
            LoadShareViewInfo();
        }

        /// <summary>
        /// Zeroes both counters, stamps today's midnight and writes everything to prefs
        /// immediately.
        /// </summary>
        public void Reset()
        {
            ResetLoginViewInfo();
            ResetShareViewInfo();
        }

        public void SetLoginViewCountPref()
        {
            PlayerPrefs.SetInt(cLoginViewCount, aLoginViewCount);
        }

        public void SetLoginViewDatePref()
        {
            // Stored with the current culture's DateTime.ToString and read back with
            // DateTime.Parse. The round trip depends on the culture staying the same and drops
            // fractions of a second.
            PlayerPrefs.SetString(cLoginViewDate, aLoginViewDate.ToString());
        }

        public void SetShareViewCountPref()
        {
            PlayerPrefs.SetInt(cShareViewCount, aShareViewCount);
        }

        public void SetShareViewDatePref()
        {
            PlayerPrefs.SetString(cShareViewDate, aShareViewDate.ToString());
        }

        public void IncrementLoginViewCount()
        {
            // Counts one showing and stamps aServerZoneTime, which the 2-hour gap in
            // IsShowLoginView is measured against.
            aLoginViewCount += 1;
            aLoginViewDate = GameManager.main.vUserData.aServerZoneTime;
            SetLoginViewCountPref();
            SetLoginViewDatePref();
        }

        public void IncrementShareViewCount()
        {
            aShareViewCount += 1;
            aShareViewDate = GameManager.main.vUserData.aServerZoneTime;
            SetShareViewCountPref();
            SetShareViewDatePref();
        }

        private void LoadLoginViewInfo()
        {
            aLoginViewCount = PlayerPrefs.GetInt(cLoginViewCount, 0);
            // With no stored date, today's local midnight is used, so a fresh install counts as
            // already on today's day.
            aLoginViewDate = (!string.IsNullOrEmpty(PlayerPrefs.GetString(cLoginViewDate, string.Empty))) ?
                DateTime.Parse(PlayerPrefs.GetString(cLoginViewDate, string.Empty)) : DateTime.Today;
        }

        private void LoadShareViewInfo()
        {
            aShareViewCount = PlayerPrefs.GetInt(cShareViewCount, 0);
            aShareViewDate = (!string.IsNullOrEmpty(PlayerPrefs.GetString(cShareViewDate, string.Empty))) ?
                DateTime.Parse(PlayerPrefs.GetString(cShareViewDate, string.Empty)) : DateTime.Today;
        }

        private void ResetLoginViewInfo()
        {
            // The date becomes today's local midnight. On the same day, the 2-hour gap is then
            // measured from midnight in the zone-shifted clock.
            aLoginViewCount = 0;
            aLoginViewDate = DateTime.Today;
            SetLoginViewCountPref();
            SetLoginViewDatePref();
        }

        private void ResetShareViewInfo()
        {
            aShareViewCount = 0;
            aShareViewDate = DateTime.Today;
            SetShareViewCountPref();
            SetShareViewDatePref();
        }
    }

    #endregion MyRegion

    /// <summary>
    /// Facebook Login and Share
    /// </summary>
    #region Facebook FB

    private GameUserFB mGameUserFB;
    /// <summary>
    /// The guid last stored under cMemberId, as read by LoadUserFBData.
    /// </summary>
    private string mMemberId;

    /// <summary>
    /// These keys skip the account prefix helpers and are shared by every account on the device.
    /// </summary>
    private static readonly string cMemberId = "UserFBDataMemberId";
    private static readonly string cLoginViewCount = "LoginViewCount";
    private static readonly string cLoginViewDate = "LoginViewDate";
    private static readonly string cShareViewCount = "ShareViewCount";
    private static readonly string cShareViewDate = "ShareViewDate";
    /// <summary>
    /// At most 3 showings of each prompt per day, with at least 2 hours between them.
    /// </summary>
    private static readonly int cMaxLoginViewCount = 3;
    private static readonly int cMaxShareViewCount = 3;

    #endregion Facebook FB

    #endregion 공통

    #region BoxRewardData
    /// <summary>
    /// Box lines keyed by line id. OnRecvBoxRewardList replaces it wholesale, and the start,
    /// get-reward and ad responses patch single entries.
    /// </summary>
    private Dictionary<byte, GameBoxRewardData> mBoxRewardDict = new Dictionary<byte, GameBoxRewardData>();

    public void OnRecvBoxRewardList(object pObject)
    {
        // The dictionary is cleared first, so lines missing from the new list disappear. A
        // duplicate line id keeps the first entry and logs an error.
        mBoxRewardDict.Clear();
        Dictionary<string, object> lInfo = (Dictionary<string, object>)pObject;
        List<object> lBoxList = (List<object>)lInfo["box_reward_list"];
        foreach (Dictionary<string, object> lBox in lBoxList)
        {
            byte lLineID = byte.Parse(lBox["line_ID"].ToString());
            short lLineIdx = short.Parse(lBox["line_idx"].ToString());
            short lReceivedIdx = short.Parse(lBox["received_idx"].ToString());
            // The cooldown is cast with (string), so a non-string value throws here, unlike the
            // ToString parsing used for the other fields.
            DateTime lCoolTime = DateTime.Parse((string)lBox["box_cooltime"]).ToUniversalTime();
            byte lWatchAd = byte.Parse(lBox["ad_watch_flag"].ToString());
            GameBoxRewardData lBoxRewardData = new GameBoxRewardData(lLineID, lLineIdx, lReceivedIdx, lCoolTime, lWatchAd);
            if (mBoxRewardDict.ContainsKey(lBoxRewardData.vLineID) == false)
                mBoxRewardDict.Add(lBoxRewardData.vLineID, lBoxRewardData);
            else
                Logger.LogError("duplicate BoxRewardInfo!");
        }
    }

    /// <summary>
    /// Updates only the received index and cooldown of a line that already exists. An unknown line
    /// id is logged, and nothing is added.
    /// </summary>
    public void OnRecvStartBoxReward(object pObject)
    {
        Dictionary<string, object> lInfo = (Dictionary<string, object>)pObject;
        Dictionary<string, object> lStartBox = (Dictionary<string, object>)lInfo["start_box_reward"];
        byte lLineID = byte.Parse(lStartBox["line_ID"].ToString());
        short lReceivedIdx = short.Parse(lStartBox["received_idx"].ToString());
        DateTime lCoolTime = DateTime.Parse((string)lStartBox["box_cooltime"]).ToUniversalTime();
        if (mBoxRewardDict.ContainsKey(lLineID) == true)
            mBoxRewardDict[lLineID].UpdateBoxRewardReceiveData(lReceivedIdx, lCoolTime);
        else
            Logger.LogError("not find BoxRewardInfo!");
    }

    /// <summary>
    /// The get-reward result moves the line forward, marks the new position as received, and stores
    /// the new cooldown and ad flag.
    /// </summary>
    public void OnRecvGetReward(Dictionary<string, object> pObject)
    {
        Dictionary<string, object> lResult = (Dictionary<string, object>)pObject["updateresult"];
        byte lLineID = byte.Parse(lResult["line_ID"].ToString());
        short lLineIdx = short.Parse(lResult["line_idx"].ToString());
        DateTime lCoolTime = DateTime.Parse((string)lResult["box_cooltime"]).ToUniversalTime();
        byte lWatchAd = byte.Parse(lResult["ad_watch_flag"].ToString());
        if (mBoxRewardDict.ContainsKey(lLineID) == true)
            mBoxRewardDict[lLineID].UpdateBoxRewardDataDate(lLineIdx, lCoolTime, lWatchAd);
        else
            Logger.LogError("not find BoxRewardInfo!");

        Logger.Log(string.Format("<color=yellow>mBoxRewardDict Count : {0}</color>", mBoxRewardDict.Count));
    }

    /// <summary>
    /// Applies a box result to the wallet: spendValue is taken from free diamonds, then the gold
    /// and diamond rewards are added, and any "list" accessories are stored as new. The out values
    /// report only the rewards.
    /// </summary>
    public void OnRecvBoxRewardUserInfo(Dictionary<string, object> pInfo, out int pResultGold, out int pResultDiamond)
    {
        int lRewardGold = 0;
        int lRewardDiamond = 0;
        int lSpendValue = 0;
        if (pInfo.ContainsKey("reward_gold") == true)
            lRewardGold = int.Parse(pInfo["reward_gold"].ToString());
        if (pInfo.ContainsKey("reward_diamond") == true)
            lRewardDiamond = int.Parse(pInfo["reward_diamond"].ToString());
        if (pInfo.ContainsKey("spendValue") == true)
            lSpendValue = int.Parse(pInfo["spendValue"].ToString());

        // The order matters because ChangeCash clamps at 0 after each call. Example: 5 diamonds,
        // spend 10, reward 3 gives 0 and then 3; adding first would give 8 and then 0.
        GameManager.main.vUserData.ChangeCash(-lSpendValue);
        GameManager.main.vUserData.ChangeGold(lRewardGold);
        GameManager.main.vUserData.ChangeCash(lRewardDiamond);
        GameManager.main.vUserData.OnRecvAccBox(pInfo);
        TopUserInfo.UpdateUserInfo();

        pResultGold = lRewardGold;
        pResultDiamond = lRewardDiamond;
    }

    /// <summary>
    /// Only the cooldown and ad flag of an existing line change. An unknown line id is logged.
    /// </summary>
    public void OnRecvWatchAdFlag(Dictionary<string, object> pObject)
    {
        Dictionary<string, object> lResult = (Dictionary<string, object>)pObject["updateresult"];
        byte lLineID = byte.Parse(lResult["line_ID"].ToString());
        DateTime lCoolTime = DateTime.Parse((string)lResult["box_cooltime"]).ToUniversalTime();
        byte lWatchAd = byte.Parse(lResult["ad_watch_flag"].ToString());
        if (mBoxRewardDict.ContainsKey(lLineID) == true)
            mBoxRewardDict[lLineID].UpdateWatchAdFlag(lCoolTime, lWatchAd);
        else
            Logger.LogError("not find BoxRewardInfo!");
    }

    /// <summary>
    /// Returns null for an unknown line id.
    /// </summary>
    public GameBoxRewardData GetBoxRewardById(byte pID)
    {
        if (mBoxRewardDict.ContainsKey(pID) == true)
            return mBoxRewardDict[pID];
        return null;
    }

    /// <summary>
    /// Returns the first line, in dictionary enumeration order, whose cooldown is still running, or
    /// null when none is cooling.
    /// </summary>
    public GameBoxRewardData GetNowActiveBox()
    {
        foreach (KeyValuePair<byte, GameBoxRewardData> lPair in mBoxRewardDict)
        {
            if (lPair.Value.aIsCoolTime)
                return lPair.Value;
        }
        return null;
    }

    /// <summary>
    /// True as soon as any line passes aCanReceiveReward.
    /// </summary>
    public bool GetCanRewardBox()
    {
        foreach (KeyValuePair<byte, GameBoxRewardData> lPair in mBoxRewardDict)
        {
            if (lPair.Value.aCanReceiveReward)
                return true;
        }
        return false;
    }

    public int GetBoxDictCount()
    {
        if (mBoxRewardDict == null)
        {
            Logger.LogError("GetBoxDictCount::mBoxRewardDict is null");
            return 0;
        }
        return mBoxRewardDict.Count;
    }
    #endregion BoxRewardData

    #region GiftData
    /// <summary>
    /// Pending gifts keyed by gsn.
    /// </summary>
    private Dictionary<int, GiftData> mDictGiftData = new Dictionary<int, GiftData>();

    public void OnRecvGiftData(object pObject)
    {
        // Rebuilt from "list" on every call. All six fields are required, and a duplicate gsn
        // keeps the first entry and logs an error.
        mDictGiftData.Clear();
        Dictionary<string, object> lInfo = (Dictionary<string, object>)pObject;
        List<object> lGiftList = (List<object>)lInfo["list"];
        foreach (Dictionary<string, object> lGift in lGiftList)
        {
            int lGSN = int.Parse(lGift["gsn"].ToString());
            string lNickname = lGift["sender_nickname"].ToString();
            string lGiftMsg = lGift["gift_msg"].ToString();
            int lType = int.Parse(lGift["gift_type"].ToString());
            int lTypeVar = int.Parse(lGift["gift_var"].ToString());
            int lCount = int.Parse(lGift["gift_count"].ToString());
            GiftData lGiftData = new GiftData(lGSN, lNickname, lGiftMsg, lType, lTypeVar, lCount);
            if (mDictGiftData.ContainsKey(lGiftData.gsn) == false)
                mDictGiftData.Add(lGiftData.gsn, lGiftData);
            else
                Logger.LogError("duplicate giftinfo!");
        }
    }

    public void OnRemoveUseGift(int pGSN)
    {
        // A gsn that is already gone only logs an error.
        if (mDictGiftData.Remove(pGSN) == false)
            Logger.LogError("remove fail?");
    }

    public void OnRemoveUseGift(List<int> pGsnList)
    {
        // Each gsn is removed on its own. A missing one logs an error and the loop continues.
        for (int i = 0; i < pGsnList.Count; i++)
        {
            if (mDictGiftData.Remove(pGsnList[i]) == false)
                Logger.LogError("remove fail?");
        }
    }

    public Dictionary<int, GiftData> GetDictGiftData()
    {
        // Returns the live dictionary, so callers that change it change this object's state.
        return mDictGiftData;
    }

    public int GetDictGiftCount()
    {
        return mDictGiftData.Count;
    }

    public bool CheckIsNewGift()
    {
        // Reads the gsn set saved by SaveOldGiftGSN from the account-prefixed pref. When it is
        // absent or emptied, an empty set is created and stored.
        Dictionary<string, object> lOldGift = GetPrefObject(cOldGiftGSNPrefKey, null);
        if (lOldGift == null)
        {
            lOldGift = new Dictionary<string, object>();
            SetPrefObject(cOldGiftGSNPrefKey, lOldGift);
        }

        // Any current gsn that is not in the saved set counts as new. Example: saved {4, 7} with
        // current {4, 7, 9} gives true; current {4} gives false. Keys are compared as strings
        // because JSON object keys are strings.
        foreach (KeyValuePair<int, GiftData> lPair in mDictGiftData)
        {
            string lKey = lPair.Key.ToString();
            if (lOldGift.ContainsKey(lKey) == false)
                return true;
        }
        return false;
    }

    public void SaveOldGiftGSN()
    {
        // Snapshots the current gsns so that CheckIsNewGift reports only gifts that arrive later.
        Dictionary<string, object> lOldGift = new Dictionary<string, object>();
        foreach (KeyValuePair<int, GiftData> lPair in mDictGiftData)
        {
            string lKey = lPair.Key.ToString();
            lOldGift.Add(lKey, true);
        }

        // An empty gift list writes an empty string, which GetPrefObject then returns as null.
        if (mDictGiftData.Count == 0)
            DeletePrefObject(cOldGiftGSNPrefKey);
        else
            SetPrefObject(cOldGiftGSNPrefKey, lOldGift);
    }
    #endregion GiftData

    #region FreeRewardData
    /// <summary>
    /// Free-reward slots keyed by type.
    /// </summary>
    private Dictionary<GameFreeRewardData.FREE_REWARD_TYPE, GameFreeRewardData> mDictFreeReward = new Dictionary<GameFreeRewardData.FREE_REWARD_TYPE, GameFreeRewardData>();

    public void OnRecvFreeRewardData(object pObject)
    {
        mDictFreeReward.Clear();
        Dictionary<string, object> lInfo = (Dictionary<string, object>)pObject;
        List<object> lRewardList = (List<object>)lInfo["list"];
        // This payload also overwrites aTimeZoneOffset. The quest list response sets it as well,
        // and whichever arrives last wins.
        aTimeZoneOffset = long.Parse(lInfo["time_zone_offset"].ToString());
        foreach (Dictionary<string, object> lReward in lRewardList)
        {
            int lType = int.Parse(lReward["free_reward_type"].ToString());
            int lTodayCount = int.Parse(lReward["today_count"].ToString());
            // recv_date is stored as nextRewardTime, the moment the slot becomes available again.
            DateTime lRecvDate = DateTime.Parse((string)lReward["recv_date"]).ToUniversalTime();
            GameFreeRewardData lFreeRewardData = new GameFreeRewardData(lType, lTodayCount, lRecvDate);
            if (mDictFreeReward.ContainsKey(lFreeRewardData.rewardType) == false)
                mDictFreeReward.Add(lFreeRewardData.rewardType, lFreeRewardData);
            else
                Logger.LogError("OnRecvFreeRewardData Invalid FreeRewardData!");
        }
    }

    public GameFreeRewardData GetFreeRewardData(GameFreeRewardData.FREE_REWARD_TYPE pType)
    {
        GameFreeRewardData lFreeRewardData = null;
        if (mDictFreeReward.TryGetValue(pType, out lFreeRewardData))
            return lFreeRewardData;
        return null;
    }

    /// <summary>
    /// Updates an existing slot or adds a new one. A new one is built through the int constructor,
    /// so the same cast applies.
    /// </summary>
    public void SetFreeRewardData(GameFreeRewardData.FREE_REWARD_TYPE pType, DateTime pRecvTime, int pCount)
    {
        if (mDictFreeReward.ContainsKey(pType) == true)
        {
            mDictFreeReward[pType].nextRewardTime = pRecvTime;
            mDictFreeReward[pType].todayCount = pCount;
        }
        else
        {
            GameFreeRewardData lFreeRewardData = new GameFreeRewardData((int)pType, pCount, pRecvTime);
            mDictFreeReward.Add(lFreeRewardData.rewardType, lFreeRewardData);
        }
    }

    public void SetFreeRewardDataWatchAd(DateTime pRecvTime, byte pFlag)
    {
        // Only the FREE slot's time is updated, and only if it exists. The ad flag is always
        // stored on aFreebieBoxWatchingAd.
        GameFreeRewardData.FREE_REWARD_TYPE lType = GameFreeRewardData.FREE_REWARD_TYPE.FREE;
        if (mDictFreeReward.ContainsKey(lType) == true)
            mDictFreeReward[lType].nextRewardTime = pRecvTime;
        aFreebieBoxWatchingAd = pFlag;
    }
    #endregion FreeRewardData

    #region TutorialData
    /// <summary>
    /// Tutorial clear status by clear id, as sent by the server.
    /// </summary>
    private Dictionary<int, GameTutorialData> mSpec = new Dictionary<int, GameTutorialData>();

    public bool IsClearTutorial()
    {
        // The tutorial counts as cleared once aTutorialWinCount reaches the configured win count.
        if (aTutorialWinCount < GameConfig.@get.aConfigTutorialWinCount)
            return false;
        return true;
    }

    public bool IsFirstTutorial()
    {
        if (aTutorialWinCount == 0)
            return true;
        return false;
    }

    public bool TutorialClear(TUTORIAL_ID pTutorialID)
    {
        // Reads a local flag keyed by the enum name, without the account prefix. Any non-zero
        // value counts as cleared.
        int lClear = PlayerPrefs.GetInt(pTutorialID.ToString(), 0);
        if (lClear != 0)
            return true;
        return false;
    }

    public bool IsSendServerTutorialInfo(TUTORIAL_ID pTutorialID)
    {
        // True when the device has marked the step as cleared but the server list does not show it
        // cleared.
        bool lServerClear = GetTutorialClearInfo((int)pTutorialID);
        bool lLocalClear = TutorialClear(pTutorialID);
        if (!lServerClear && lLocalClear)
            return true;
        return false;
    }

    public int GetTempClearTutorialID(TUTORIAL_ID pTutorialID)
    {
        string lKey = pTutorialID.ToString();
        return PlayerPrefs.GetInt(lKey, 0);
    }

    public void SetTempClearTutorialID(TUTORIAL_ID pTutorialID, bool pValue = true)
    {
        string lKey = pTutorialID.ToString();
        // Writes 1 or 0 under the same unprefixed key that TutorialClear reads.
        if (pValue)
            PlayerPrefs.SetInt(lKey, 1);
        else
            PlayerPrefs.SetInt(lKey, 0);
    }

    public void OnRecvTutorialList(object pObject)
    {
        Dictionary<string, object> lInfo = (Dictionary<string, object>)pObject;
        // The map is cleared and rebuilt. Null entries are skipped, and a duplicate clear id
        // throws from Add instead of being logged.
        mSpec.Clear();
        List<object> lTutorialList = (List<object>)lInfo["tutorial_list"];
        for (int i = 0; i < lTutorialList.Count; i++)
        {
            Dictionary<string, object> lTutorial = (Dictionary<string, object>)lTutorialList[i];
            if (lTutorial == null)
                continue;
            int lClearID = int.Parse(lTutorial["tutorial_clear_id"].ToString());
            int lClearStatus = int.Parse(lTutorial["clear_status"].ToString());
            GameTutorialData lTutorialData = new GameTutorialData();
            lTutorialData.aClear_Status = lClearStatus;
            mSpec.Add(lClearID, lTutorialData);
        }
    }

    public bool GetTutorialClearInfo(int pTutorialID)
    {
        GameTutorialData lTutorialData = null;
        // Unknown ids, null entries and status 0 all count as not cleared.
        if (mSpec.TryGetValue(pTutorialID, out lTutorialData))
        {
            if (lTutorialData == null)
                return false;
            return lTutorialData.aClear_Status != 0;
        }
        return false;
    }

    public void SendTutorialPacket(int pTutorialID, int pSelectCharID = 0, Action pDelegate = null)
    {
        // The callback goes into a field rather than the closure, so each reward branch can call
        // it once and clear it. An error response returns early without calling it and leaves it
        // stored.
        mTutorialDelegate = pDelegate;
        GameManager.main.vHttpNetwork.Request_CompleteTutorialID(pTutorialID, pSelectCharID, new GameNetworkProtocol.OnResponseDelegate((int pError, object pInfo) =>
        {
            if (pError != 0)
                return;

            // Records the clear status for the returned tutorial id before any reward is handled.
            UpdateTutorialData(pInfo);
            Dictionary<string, object> lInfo = (Dictionary<string, object>)pInfo;
            if (lInfo == null)
            {
                Logger.LogError("UpdateTutorialData Object is Null!");
                return;
            }

            // A gifts block in the response replaces the gift list before the reward branches run.
            CheckGiftReward(lInfo);

            // The reward keys are checked in this order, and only the first one present is
            // handled. Only a match reward, or no reward key at all, reaches the callback at the
            // end of the lambda.
            if (lInfo.ContainsKey("tutorial_match_reward") == true)
            {
                Dictionary<string, object> lMatchReward = (Dictionary<string, object>)lInfo["tutorial_match_reward"];
                int lGold = int.Parse(lMatchReward["gold"].ToString());
                int lWinCount = int.Parse(lMatchReward["tutorial_win_count"].ToString());
                ChangeGold(lGold);
                aTutorialWinCount = lWinCount;
            }
            else if (lInfo.ContainsKey("tutorial_box_reward") == true)
            {
                Dictionary<string, object> lBoxReward = (Dictionary<string, object>)lInfo["tutorial_box_reward"];
                int lResultGold = 0;
                int lResultDiamond = 0;
                OnRecvBoxRewardUserInfo(lBoxReward, out lResultGold, out lResultDiamond);
                // For a box reward the callback waits until the box animation reports its result.
                // If no BoxRewardOpenMgr is in the scene, the callback is not called and stays
                // stored.
                BoxRewardOpenMgr lBoxRewardOpenMgr = FindObjectOfType<BoxRewardOpenMgr>();
                if (lBoxRewardOpenMgr != null)
                {
                    lBoxRewardOpenMgr.aOnResultDelegate = new Action(() =>
                    {
                        if (mTutorialDelegate != null)
                        {
                            mTutorialDelegate();
                            mTutorialDelegate = null;
                        }
                    });
                    lBoxRewardOpenMgr.StartBoxEffect(0, lResultGold, lResultDiamond, lBoxReward);
                }
                return;
            }
            else if (lInfo.ContainsKey("tutorial_freechar_reward") == true)
            {
                // Adds the free character and runs the callback at once, then shows a popup naming
                // the character and makes it the player's character.
                Dictionary<string, object> lFreeCharReward = (Dictionary<string, object>)lInfo["tutorial_freechar_reward"];
                AddCharacter(lFreeCharReward);
                if (mTutorialDelegate != null)
                {
                    mTutorialDelegate();
                    mTutorialDelegate = null;
                }

                // pSelectCharID must match a character spec, because its label key is read without
                // a check.
                JumpCharacterSpec lCharacterSpec = JumpCharacterSpecTable.@get.FindSpec(pSelectCharID);
                string lCharName = LocalizingTable.@get.GetLocalizingText(lCharacterSpec.aBaseCostumeSpec.aLabelKey);
                string lMessage = string.Format(LocalizingTable.@get.GetLocalizingText("Tutorial_Complete_ReceivePopup_Contents"), lCharName);
                // The OK and cancel handlers both do the same thing: scroll the lobby across all
                // maps.
                CommonPopup.MessageBox(lMessage, null, UIPopupState.OK, UIPopupImageList.NONE, null,
                    new onClickCallback((UIPopupState pState) =>
                    {
                        LobbyMenuStage lLobbyMenuStage = FindObjectOfType<LobbyMenuStage>();
                        if (lLobbyMenuStage != null)
                            lLobbyMenuStage.AllMapScrolling();
                    }),
                    new onClickCallback((UIPopupState pStateCancel) =>
                    {
                        LobbyMenuStage lLobbyMenuStage = FindObjectOfType<LobbyMenuStage>();
                        if (lLobbyMenuStage != null)
                            lLobbyMenuStage.AllMapScrolling();
                    }), null);
                // pSelectCharID must be a key in aPlayerCharacterDict, which AddCharacter has just
                // filled if the response carried that character number.
                GameManager.main.vUserData.SetPlayerCharacter(GameManager.main.vUserData.aPlayerCharacterDict[pSelectCharID].vJumpCharacter);
                return;
            }
            else if (lInfo.ContainsKey("tutorial_gacha_reward") == true)
            {
                Dictionary<string, object> lGachaReward = (Dictionary<string, object>)lInfo["tutorial_gacha_reward"];
                if (lGachaReward.ContainsKey("list") == true)
                {
                    // Each accessory is parsed only to read its SN, so mEquipTargetSrl ends as the
                    // last one in the list. OnRecvAccBox then stores the same list as new
                    // accessories.
                    List<object> lAccList = (List<object>)lGachaReward["list"];
                    foreach (Dictionary<string, object> lAccInfo in lAccList)
                    {
                        GameUserAcc lGameUserAcc = new GameUserAcc(lAccInfo);
                        mEquipTargetSrl = lGameUserAcc.aAccSN;
                    }
                }
                OnRecvAccBox(lGachaReward);
                BoxRewardOpenMgr lBoxRewardOpenMgr = FindObjectOfType<BoxRewardOpenMgr>();
                lBoxRewardOpenMgr.aOnResultDelegate = new Action(() =>
                {
                    if (mTutorialDelegate != null)
                    {
                        mTutorialDelegate();
                        mTutorialDelegate = null;
                    }
                });
                lBoxRewardOpenMgr.StartBoxEffect(5, 0, 0, lGachaReward);
                return;
            }
            else if (lInfo.ContainsKey("tutorial_craft_reward") == true)
            {
                Dictionary<string, object> lCraftReward = (Dictionary<string, object>)lInfo["tutorial_craft_reward"];
                // The craft effect plays only if the popup is open, but the callback runs either
                // way.
                AccCraftDismantlePopup lCraftPopup = FindObjectOfType<AccCraftDismantlePopup>();
                if (lCraftPopup != null)
                    lCraftPopup.TutorialCraftEffect(lCraftReward);
                if (mTutorialDelegate != null)
                {
                    mTutorialDelegate();
                    mTutorialDelegate = null;
                }
                return;
            }

            // Reached after a match reward, or when no reward key was present.
            if (mTutorialDelegate != null)
            {
                mTutorialDelegate();
                mTutorialDelegate = null;
            }
        }));
    }

    /// <summary>
    /// Applies a tutorial match result: an optional tutorial status update, then an optional gold
    /// reward together with the server's tutorial win count.
    /// </summary>
    public void UpdateTutorialMatchResult(object pObject)
    {
        Dictionary<string, object> lInfo = (Dictionary<string, object>)pObject;
        if (lInfo == null)
        {
            Logger.LogError("UpdateTutorialData Object is Null!");
            return;
        }

        if (lInfo.ContainsKey("tutorial") == true)
        {
            Dictionary<string, object> lTutorial = (Dictionary<string, object>)lInfo["tutorial"];
            int lClearID = int.Parse(lTutorial["tutorial_clear_id"].ToString());
            int lClearStatus = int.Parse(lTutorial["clear_status"].ToString());
            // A status is written only for a step not yet marked clear. A step already clear logs
            // an error and keeps its status.
            if (GetTutorialClearInfo(lClearID) == false)
                mSpec[lClearID].aClear_Status = lClearStatus;
            else
                Logger.LogError("Tutorial ID is Invalid");
        }

        if (lInfo.ContainsKey("tutorial_match_reward") == true)
        {
            Dictionary<string, object> lMatchReward = (Dictionary<string, object>)lInfo["tutorial_match_reward"];
            int lGold = int.Parse(lMatchReward["gold"].ToString());
            int lWinCount = int.Parse(lMatchReward["tutorial_win_count"].ToString());
            ChangeGold(lGold);
            // The win count is replaced with the server value rather than incremented.
            aTutorialWinCount = lWinCount;
        }
    }

    /// <summary>
    /// Takes the top-level tutorial_clear_id and clear_status of a tutorial response and applies
    /// the same rule as UpdateTutorialMatchResult.
    /// </summary>
    private void UpdateTutorialData(object pObject)
    {
        if (pObject == null)
            return;

        Dictionary<string, object> lInfo = (Dictionary<string, object>)pObject;
        if (lInfo == null)
        {
            Logger.LogError("UpdateTutorialData Object is Null!");
            return;
        }

        int lClearID = int.Parse(lInfo["tutorial_clear_id"].ToString());
        int lClearStatus = int.Parse(lInfo["clear_status"].ToString());
        if (GetTutorialClearInfo(lClearID) == false)
            mSpec[lClearID].aClear_Status = lClearStatus;
        else
            Logger.LogError("Tutorial ID is Invalid");
    }
    #endregion TutorialData

    #region AccData
    /// <summary>
    /// Owned accessories keyed by SN. It is null until OnRecvAccListData runs, so every accessory
    /// method needs that call first.
    /// </summary>
    public Dictionary<long, GameUserAcc> aAccDic { get; private set; }
    /// <summary>
    /// Maps an accessory SN to the character number that wears it. LoadAccEquipped rebuilds it from
    /// the characters' slots.
    /// </summary>
    public Dictionary<long, int> aAccDicEquipped { get; private set; }

    public void OnRecvAccListData(Dictionary<string, object> pAccInfo)
    {
        // Both dictionaries are replaced. Loaded accessories are not marked new, and the equipped
        // map stays empty until LoadAccEquipped runs.
        aAccDic = new Dictionary<long, GameUserAcc>();
        aAccDicEquipped = new Dictionary<long, int>();
        AddUserAccList(pAccInfo, false);
    }

    public void OnRecvAccGacha(Dictionary<string, object> pAccInfo)
    {
        // Gacha results are stored as new. Currency fields present in the payload replace the
        // current totals rather than adding to them.
        AddUserAccList(pAccInfo, true);
        if (pAccInfo.ContainsKey("gold") == true)
            aGold = int.Parse(pAccInfo["gold"].ToString());
        if (pAccInfo.ContainsKey("diamond") == true)
            aCash = int.Parse(pAccInfo["diamond"].ToString());
        if (pAccInfo.ContainsKey("pay_diamond") == true)
            aPayCash = int.Parse(pAccInfo["pay_diamond"].ToString());
    }

    public void OnRecvAccBox(Dictionary<string, object> pAccInfo)
    {
        AddUserAccList(pAccInfo, true);
    }

    public void OnRecvCharacterAcc(Dictionary<string, object> pAccInfo)
    {
        // Equips the accessory on the character's part. If the accessory moved from another
        // character, that character's previous part is cleared. aAccDicEquipped is left unchanged
        // here.
        int lCharNumber = int.Parse(pAccInfo["char_number"].ToString());
        JumpAccSpec.Parts lParts = (JumpAccSpec.Parts)int.Parse(pAccInfo["parts"].ToString());
        long lAccSN = long.Parse(pAccInfo["acc_sn"].ToString());
        if (aPlayerCharacterDict.ContainsKey(lCharNumber) == true)
            aPlayerCharacterDict[lCharNumber].vJumpCharacter.SetPartsAcc(lParts, (int)lAccSN);

        if (pAccInfo.ContainsKey("prev_char_number") == true)
        {
            int lPrevCharNumber = int.Parse(pAccInfo["prev_char_number"].ToString());
            JumpAccSpec.Parts lPrevParts = (JumpAccSpec.Parts)int.Parse(pAccInfo["prev_parts"].ToString());
            // A previous character number of 0 means the accessory was not worn before.
            if (lPrevCharNumber != 0 && aPlayerCharacterDict.ContainsKey(lPrevCharNumber) == true)
                aPlayerCharacterDict[lPrevCharNumber].vJumpCharacter.SetPartsAcc(lPrevParts, 0);
        }

        AccCraftContentPanel.aRefreshAccList = true;
    }

    public void OnRecvAccDismantle(Dictionary<string, object> pResult)
    {
        // Each dismantled SN is removed and its part is cleared on the character that wore it.
        // aCraftPoint takes the value from each row in turn, so the last row's figure remains.
        List<object> lAccList = pResult["acc_list"] as List<object>;
        for (int i = 0; i < lAccList.Count; i++)
        {
            Dictionary<string, object> lAcc = lAccList[i] as Dictionary<string, object>;
            long lAccSN = long.Parse(lAcc["acc_sn"].ToString());
            aAccDic.Remove(lAccSN);
            aCraftPoint = int.Parse(lAcc["craft_point"].ToString());
            int lCharNumber = int.Parse(lAcc["char_number"].ToString());
            JumpAccSpec.Parts lParts = (JumpAccSpec.Parts)int.Parse(lAcc["parts"].ToString());
            if (lCharNumber != 0 && aPlayerCharacterDict.ContainsKey(lCharNumber) == true)
                aPlayerCharacterDict[lCharNumber].vJumpCharacter.SetPartsAcc(lParts, 0);
        }
    }

    public GameUserAcc OnRecvAccCraft(Dictionary<string, object> pAccInfo)
    {
        // AddUserAcc returns null for an accessory without a spec, but the craft point is updated
        // anyway.
        GameUserAcc lGameUserAcc = AddUserAcc(pAccInfo, true);
        aCraftPoint = int.Parse(pAccInfo["craft_point"].ToString());
        return lGameUserAcc;
    }

    public GameUserAcc GetAcc(long pAccSN)
    {
        if (aAccDic.ContainsKey(pAccSN) == true)
            return aAccDic[pAccSN];
        return null;
    }

    public void AddPlayerPrefNewAcc(long pAccSN)
    {
        // The marker is an unprefixed key built from the SN with an empty value. Its presence
        // alone is the flag.
        PlayerPrefs.SetString(string.Format("ASN_{0}", pAccSN), string.Empty);
    }

    public void RemovePlayerPrefNewAcc(long pAccSN)
    {
        // Also sets the accessory list refresh flag, so clearing a mark redraws the list.
        AccCraftContentPanel.aRefreshAccList = true;
        PlayerPrefs.DeleteKey(string.Format("ASN_{0}", pAccSN));
    }

    public bool IsNewUserAcc(long pAccSN)
    {
        // An accessory counts as new only while it is marked and was created within the last 24
        // hours. Example: marked and created 30 hours ago removes the mark and returns false. An
        // SN missing from aAccDic also clears the mark.
        bool lIsNew = PlayerPrefs.HasKey(string.Format("ASN_{0}", pAccSN));
        if (lIsNew)
        {
            GameUserAcc lGameUserAcc = GetAcc(pAccSN);
            if (lGameUserAcc == null || lGameUserAcc.aCreateDate.AddHours(24) < GameManager.main.vUserData.aServerUTCTime)
            {
                RemovePlayerPrefNewAcc(pAccSN);
                return false;
            }
        }
        return lIsNew;
    }

    public void LoadAccEquipped()
    {
        // Rebuilt from the three accessory slots of every owned character, where 0 means an empty
        // slot. If two characters report the same SN, the one enumerated later wins.
        aAccDicEquipped = new Dictionary<long, int>();
        foreach (KeyValuePair<int, GameUserCharacter> lPair in aPlayerCharacterDict)
        {
            JumpCharacter lJumpCharacter = lPair.Value.vJumpCharacter;
            if (lJumpCharacter.aAccNecklace != 0)
                UpdateAccEquipped(lJumpCharacter.aAccNecklace, lJumpCharacter.aCharNumber);
            if (lJumpCharacter.aAccLeftRing != 0)
                UpdateAccEquipped(lJumpCharacter.aAccLeftRing, lJumpCharacter.aCharNumber);
            if (lJumpCharacter.aAccRightRing != 0)
                UpdateAccEquipped(lJumpCharacter.aAccRightRing, lJumpCharacter.aCharNumber);
        }
    }

    public void UpdateAccEquipped(long pAccSN, int pCharNumber)
    {
        // The indexer adds a new entry or moves an existing SN to another character.
        aAccDicEquipped[pAccSN] = pCharNumber;
    }

    public void RemoveAccEquipped(long pAccSN)
    {
        aAccDicEquipped.Remove(pAccSN);
    }

    public int GetCharNumberEquipped(long pAccSN)
    {
        if (aAccDicEquipped == null)
            return 0;
        if (aAccDicEquipped.ContainsKey(pAccSN) == true)
            return aAccDicEquipped[pAccSN];
        return 0;
    }

    public bool HasEquippableAcc(JumpAccSpec.Parts pParts, int pCharNumberPrefix)
    {
        // The right-ring slot is matched against accessories whose spec part is Ring.
        if (pParts == JumpAccSpec.Parts.Ring_Right)
            pParts = JumpAccSpec.Parts.Ring;

        // True when any unequipped accessory of that part has spec character number 0 or a number
        // equal to pCharNumberPrefix.
        foreach (KeyValuePair<long, GameUserAcc> lPair in aAccDic)
        {
            if (lPair.Value.aSpec.aPart == pParts && aAccDicEquipped.ContainsKey(lPair.Key) == false)
            {
                if (lPair.Value.aSpec.aCharNumber == 0 || lPair.Value.aSpec.aCharNumber == pCharNumberPrefix)
                    return true;
            }
        }
        return false;
    }

    private void AddUserAccList(Dictionary<string, object> pAccInfo, bool pIsNew = false)
    {
        // A payload without "list" adds nothing.
        if (pAccInfo.ContainsKey("list") == true)
        {
            List<object> lAccList = (List<object>)pAccInfo["list"];
            foreach (Dictionary<string, object> lAcc in lAccList)
                AddUserAcc(lAcc, pIsNew);
        }
    }

    private GameUserAcc AddUserAcc(Dictionary<string, object> pAcc, bool pIsNew)
    {
        // An accessory whose id has no spec is logged and not stored. Assigning through the
        // indexer replaces an existing entry with the same SN.
        GameUserAcc lGameUserAcc = new GameUserAcc(pAcc);
        if (lGameUserAcc.aSpec == null)
        {
            Logger.LogError(string.Format("Invalid AccSpec, SN = {0}, Id = {1}", lGameUserAcc.aAccSN, lGameUserAcc.aAccId));
            return null;
        }

        aAccDic[lGameUserAcc.aAccSN] = lGameUserAcc;
        // New accessories get the 24-hour new mark and request a refresh of the accessory list.
        if (pIsNew)
        {
            AddPlayerPrefNewAcc(lGameUserAcc.aAccSN);
            AccCraftContentPanel.aRefreshAccList = true;
        }
        return lGameUserAcc;
    }
    #endregion AccData

    #region ChannelData
    /// <summary>
    /// Channel progress keyed by channel number. It is null until OnRecvChannelData runs.
    /// </summary>
    public Dictionary<int, GameUserChannel> aChannelDict { get; private set; }

    public void OnRecvChannelData(Dictionary<string, object> pChannelInfo)
    {
        // The dictionary is replaced, and a duplicate channel number in the list throws from Add.
        aChannelDict = new Dictionary<int, GameUserChannel>();
        List<object> lChannelList = (List<object>)pChannelInfo["list"];
        foreach (object lChannel in lChannelList)
        {
            GameUserChannel lGameUserChannel = GameUserChannel.GetInstance((Dictionary<string, object>)lChannel);
            aChannelDict.Add(lGameUserChannel.vChannel, lGameUserChannel);
            lGameUserChannel.Log();
        }
    }

    public GameUserChannel GetChannelData(int pChannel)
    {
        // Negative channels return null.
        if (pChannel < 0)
            return null;
        if (aChannelDict.ContainsKey(pChannel) == true)
            return aChannelDict[pChannel];

        // A channel missing from the data is created with zero progress and cached. Because it
        // goes through Init, the open-condition override still applies. Example: a missing channel
        // 4 whose spec 5 has open condition 0 is cached as opened and rewarded.
        Logger.Log("GetChannelData - not found - make default -  - channel - " + pChannel + " - " + this);
        Dictionary<string, object> lInfo = new Dictionary<string, object>();
        lInfo.Add("channel", pChannel);
        lInfo.Add("win", 0);
        lInfo.Add("open", 0);
        lInfo.Add("recv_reward", 0);
        GameUserChannel lGameUserChannel = GameUserChannel.GetInstance(lInfo);
        aChannelDict.Add(lGameUserChannel.vChannel, lGameUserChannel);
        return lGameUserChannel;
    }

    /// <summary>
    /// Updates only channels already known and returns the stored object. An unknown channel logs a
    /// warning and returns null.
    /// </summary>
    public GameUserChannel UpdateChannelData(Dictionary<string, object> pChannelInfo)
    {
        GameUserChannel lNewChannel = GameUserChannel.GetInstance(pChannelInfo);
        // A new GameUserChannel is built first, so Init runs before this check.
        if (aChannelDict.ContainsKey(lNewChannel.vChannel) == false)
        {
            Logger.LogWarning("UpdateChannelData - not found - channel - " + lNewChannel.vChannel);
            return null;
        }

        GameUserChannel lGameUserChannel = aChannelDict[lNewChannel.vChannel];
        lGameUserChannel.CopyFrom(lNewChannel);
        return lGameUserChannel;
    }

    public GameUserChannel GetCanRecvRewardChannel()
    {
        foreach (GameUserChannel lGameUserChannel in aChannelDict.Values)
        {
            // Returns the first channel, in enumeration order, that is opened but not yet
            // rewarded.
            if (lGameUserChannel.vOpen >= 1 && lGameUserChannel.vReward <= 0)
                return lGameUserChannel;
        }
        return null;
    }

    public GameUserChannel GetLastOpenChannel()
    {
        List<GameUserChannel> lList = new List<GameUserChannel>();
        foreach (GameUserChannel lGameUserChannel in aChannelDict.Values)
            lList.Add(lGameUserChannel);

        // Sorting ascending and reversing visits the highest channel number first. Example:
        // channels 0, 1 and 2 with open flags 1, 1, 0 return channel 1.
        lList.Sort((x, y) => x.vChannel.CompareTo(y.vChannel));
        lList.Reverse();
        foreach (GameUserChannel lGameUserChannel in lList)
        {
            if (lGameUserChannel.vOpen >= 1)
                return lGameUserChannel;
        }
        return null;
    }
    #endregion ChannelData

    #region DailyRewardData
    /// <summary>
    /// Attendance days keyed by day count. It is null until OnRecvDailyRewardData runs.
    /// </summary>
    public Dictionary<int, GameUserDailyReward> aDailyRewardDict { get; private set; }
    public int aAttendanceIndex { get; private set; }

    public void OnRecvDailyRewardData(Dictionary<string, object> pDailyRewardInfo)
    {
        aDailyRewardDict = new Dictionary<int, GameUserDailyReward>();
        // The dictionary is replaced. A duplicate day count throws from Add.
        aAttendanceIndex = int.Parse(pDailyRewardInfo["attendanceIndex"].ToString());
        long lTimeZoneOffset = long.Parse(pDailyRewardInfo["time_zone_offset"].ToString());
        List<object> lRewardList = (List<object>)pDailyRewardInfo["list"];
        foreach (object lReward in lRewardList)
        {
            GameUserDailyReward lDailyReward = GameUserDailyReward.GetInstance((Dictionary<string, object>)lReward);
            // The UTC receive date is shifted by the offset in minutes, so it is stored as wall
            // time in the server's zone. Example: 15:00 UTC with an offset of 540 becomes 00:00 of
            // the next day.
            lDailyReward.vRecvDate = lDailyReward.vRecvDate.AddMinutes(lTimeZoneOffset);
            aDailyRewardDict.Add(lDailyReward.vDayCount, lDailyReward);
            lDailyReward.Log();
        }
    }

    public void UpdateDailyRewardData(Dictionary<string, object> pDailyRewardInfo)
    {
        // The same minute-offset shift is applied as in OnRecvDailyRewardData. A day count that is
        // not already present is ignored without logging.
        long lTimeZoneOffset = long.Parse(pDailyRewardInfo["time_zone_offset"].ToString());
        int lDayCount = int.Parse(pDailyRewardInfo["day_count"].ToString());
        int lReceived = int.Parse(pDailyRewardInfo["received"].ToString());
        DateTime lRecvDate = DateTime.Parse(pDailyRewardInfo["recv_date"].ToString()).ToUniversalTime();
        lRecvDate = lRecvDate.AddMinutes(lTimeZoneOffset);
        if (aDailyRewardDict.ContainsKey(lDayCount) == true)
        {
            aDailyRewardDict[lDayCount].vReceived = lReceived;
            aDailyRewardDict[lDayCount].vRecvDate = lRecvDate;
        }
    }

    public GameUserDailyReward GetDailyRewardData(int pId)
    {
        if (aDailyRewardDict.ContainsKey(pId) == true)
            return aDailyRewardDict[pId];
        return null;
    }

    public GameUserDailyReward GetRecentDailyRewardData()
    {
        // int.MaxValue means every day has been received, in which case null is returned.
        int lDay = GetRecentDailyRewardDay();
        if (lDay == int.MaxValue)
            return null;
        return aDailyRewardDict[lDay];
    }

    public int GetRecentDailyRewardDay()
    {
        // Returns the first unreceived day in dictionary enumeration order, or int.MaxValue when
        // all are received.
        foreach (KeyValuePair<int, GameUserDailyReward> lPair in aDailyRewardDict)
        {
            if (lPair.Value.vReceived == 0)
                return lPair.Key;
        }
        return int.MaxValue;
    }

    public int GetDailyRewardCount()
    {
        return aDailyRewardDict.Count;
    }
    #endregion DailyRewardData

    #region UserProperty
    public string aDisplayName { get; set; }
    public int aPlayDay { get; private set; }
    public int aPlayTime { get; private set; }
    /// <summary>
    /// Derived from the three counters, so AddWinCount, AddLoseCount and AddDrawCount change it.
    /// </summary>
    public int aPlayCount
    {
        get { return aWinCount + aLoseCount + aDrawCount; }
    }
    public int aWinCount { get; private set; }
    public int aLoseCount { get; private set; }
    public int aDrawCount { get; private set; }
    public int aGold { get; private set; }
    /// <summary>
    /// Free and paid diamonds together. Spending through ChangeCash reduces only the free part.
    /// </summary>
    public int aTotalCash
    {
        get { return aCash + aPayCash; }
    }
    public int aCash { get; private set; }
    public int aPayCash { get; private set; }
    public int aCraftPoint { get; private set; }
    public int aTutorialWinCount { get; private set; }
    public DateTime aLastInsuranceDate { get; private set; }
    /// <summary>
    /// -1 when the login payload had no sleep_user_flag.
    /// </summary>
    public int aIsSleepUser { get; private set; }
    public byte aFreebieBoxWatchingAd { get; private set; }
    public string aSessionId { get; private set; }
    public bool aIsFriendUpdated { get; private set; }
    public int aUnRegist { get; private set; }

    public List<GameUserCharacter> aPlayerCharacterList { get; private set; }
    public Dictionary<int, GameUserCharacter> aPlayerCharacterDict { get; private set; }
    public Dictionary<string, GameUserFriend> aPlayerFriendDict { get; private set; }

    public List<GameUserFriend> aPlayerFriendList
    {
        // Builds a new list on every read, so changes to the returned list do not affect the
        // dictionary.
        get { return aPlayerFriendDict.Values.ToList(); }
    }

    public List<GameUserFriend> aPlayerRequestFriendList
    {
        get { return _GetPlayerFriend(GameUserFriend.ERELATION_STATUS.Request); }
    }

    public List<GameUserFriend> aPlayerFollowingFriendList
    {
        get { return _GetPlayerFriend(GameUserFriend.ERELATION_STATUS.Following); }
    }

    /// <summary>
    /// Following friends that are also platform friends. The next property returns the
    /// complementary set.
    /// </summary>
    public List<GameUserFriend> aPlayerFollowingPlatformFriendList
    {
        get
        {
            List<GameUserFriend> lList = new List<GameUserFriend>();
            foreach (GameUserFriend lFriend in aPlayerFollowingFriendList)
            {
                if (lFriend.vPlatformFriend == false) continue;
                lList.Add(lFriend);
            }
            return lList;
        }
    }

    public List<GameUserFriend> aPlayerFollowingNotPlatformFriendList
    {
        get
        {
            List<GameUserFriend> lList = new List<GameUserFriend>();
            foreach (GameUserFriend lFriend in aPlayerFollowingFriendList)
            {
                if (lFriend.vPlatformFriend == true) continue;
                lList.Add(lFriend);
            }
            return lList;
        }
    }

    public JumpCharacter aPlayerCharacter { get; private set; }
    public JumpCharacter aPrevPlayerCharacter { get; private set; }
    public int aPVPChannel { get; private set; }
    public JumpMapSpec aPlayerJumpMapSpec { get; private set; }
    public JumpMapSpec aPlayerJumpMapOpenChannelSpec { get; private set; }
    public JumpMapSpec aFriendMatchJumpMapSpec { get; private set; }
    public JumpMapSpec aSpecialOfferMapSpec { get; private set; }
    public GameUserConflictInfo aGameUserConflictInfo { get; private set; }

    /// <summary>
    /// Builds a conflict summary of the local account with the same keys the server uses. The
    /// character and accessory lists are filled with index strings only to carry their counts. It
    /// needs aAccDic to be set, and the constructor logs the summary.
    /// </summary>
    public GameUserConflictInfo aGameUserOriginInfo
    {
        get
        {
            Dictionary<string, object> lInfo = new Dictionary<string, object>();
            lInfo.Add("id", vManager.aAccountGuid);
            lInfo.Add("nickname", aDisplayName);
            lInfo.Add("gold", aGold);
            lInfo.Add("diamond", aCash);
            lInfo.Add("pay_diamond", aPayCash);
            List<object> lChars = new List<object>();
            for (int i = 0; i < aPlayerCharacterDict.Count; i++)
                lChars.Add(i.ToString());
            lInfo.Add("characters", lChars);
            List<object> lAccs = new List<object>();
            for (int i = 0; i < aAccDic.Count; i++)
                lAccs.Add(i.ToString());
            lInfo.Add("accessories", lAccs);
            return new GameUserConflictInfo(lInfo);
        }
    }

    public OnUpdateBestHeightDelegate aOnUpdateBestHeightDelegate { get; set; }
    #endregion UserProperty

    void Awake()
    {
        // The pref helpers prepend vManager.aAccountPrefPrefix, so vManager must be assigned
        // before this runs.
        if (vManager == null)
            Logger.LogError("vManager is empty - " + this);

        // Restores the last selected character from the account pref, falling back to
        // vDefaultPlayerCharacter.
        aPlayerCharacter = JumpCharacter.NewIntance(JumpCharacterSpecTable.@get.FindSpec(GetPrefInt(cPlayerCharacterPrefKey, vDefaultPlayerCharacter)));
        aPlayerCharacterDict = new Dictionary<int, GameUserCharacter>();
        aPlayerFriendDict = new Dictionary<string, GameUserFriend>();
        aFriendMatchJumpMapSpec = JumpMapSpecTable.@get.FindSpec(GameConfig.@get.aFriendMatchJumpMapSepcNo);
        // SetPlayerJumpMap falls back to the default map when the stored name matches no spec, and
        // writes the resolved name back to the pref.
        SetPlayerJumpMap(JumpMapSpecTable.@get.FindSpec(GetPrefString(cPlayerJumpMapPrefKey, vDefaultPlayerJumpMapName)));
        SetSpecialOfferMapSpec(null);
        aSessionId = string.Empty;
        // Quests are the only collection created here. The accessory, channel and daily-reward
        // dictionaries stay null until their OnRecv methods run.
        aQuestDic = new Dictionary<int, GameUserQuest>();
        aIsFriendUpdated = false;
    }

    #region 양식
    /// <summary>
    /// Every helper in this region prefixes the key with the account prefix, so each account keeps
    /// its own entries on a shared device.
    /// </summary>
    public bool CheckPrefKey(string pPrefKey)
    {
        string lPrefKey = vManager.aAccountPrefPrefix + pPrefKey;
        return PlayerPrefs.HasKey(lPrefKey);
    }

    public void ResetPref(string pPrefKey)
    {
        string lPrefKey = vManager.aAccountPrefPrefix + pPrefKey;
        PlayerPrefs.DeleteKey(lPrefKey);
    }

    public string GetPrefString(string pPrefKey, string pDefault)
    {
        string lPrefKey = vManager.aAccountPrefPrefix + pPrefKey;
        return PlayerPrefs.GetString(lPrefKey, pDefault);
    }

    public int GetPrefInt(string pPrefKey, int pDefault)
    {
        string lPrefKey = vManager.aAccountPrefPrefix + pPrefKey;
        return PlayerPrefs.GetInt(lPrefKey, pDefault);
    }

    public Dictionary<string, object> GetPrefObject(string pPrefKey, string pDefault)
    {
        string lPrefKey = vManager.aAccountPrefPrefix + pPrefKey;
        // Returns null when the stored string is empty or absent. Other text is parsed as JSON,
        // and anything that is not an object also yields null because of the as cast.
        string lStr = PlayerPrefs.GetString(lPrefKey, pDefault);
        if (string.IsNullOrEmpty(lStr))
            return null;
        return Json.Deserialize(lStr) as Dictionary<string, object>;
    }

    public void SetPrefString(string pPrefKey, string pValue)
    {
        string lPrefKey = vManager.aAccountPrefPrefix + pPrefKey;
        PlayerPrefs.SetString(lPrefKey, pValue);
    }

    public void SetPrefInt(string pPrefKey, int pValue)
    {
        string lPrefKey = vManager.aAccountPrefPrefix + pPrefKey;
        PlayerPrefs.SetInt(lPrefKey, pValue);
    }

    public void SetPrefObject(string pPrefKey, Dictionary<string, object> pDict)
    {
        string lPrefKey = vManager.aAccountPrefPrefix + pPrefKey;
        string lStr = Json.Serialize(pDict);
        PlayerPrefs.SetString(lPrefKey, lStr);
    }

    public void DeletePrefObject(string pPrefKey)
    {
        string lPrefKey = vManager.aAccountPrefPrefix + pPrefKey;
        // Writes an empty string rather than deleting the key, so CheckPrefKey still reports the
        // key while GetPrefObject returns null.
        PlayerPrefs.SetString(lPrefKey, string.Empty);
    }
    #endregion 양식

    #region 유저 Game 데이터

    #region UserInfo

    public void SetServerUserData(object pUserInfo)
    {
        // nickname, gold, diamond, pay_diamond, craft_point and freebiebox_watchad_flag are
        // required. Absent optional keys leave their fields unchanged, except sleep_user_flag,
        // which becomes -1.
        Dictionary<string, object> lUserInfo = (Dictionary<string, object>)pUserInfo;
        //{nickname:Pig1, gold:0, diamond:0, pay_diamond:0}

        aDisplayName = (string)lUserInfo["nickname"];
        aGold = int.Parse(lUserInfo["gold"].ToString());
        aCash = int.Parse(lUserInfo["diamond"].ToString());
        aPayCash = int.Parse(lUserInfo["pay_diamond"].ToString());
        aCraftPoint = int.Parse(lUserInfo["craft_point"].ToString());
        if (lUserInfo.ContainsKey("tutorial_win_count") == true)
            aTutorialWinCount = byte.Parse(lUserInfo["tutorial_win_count"].ToString());
        if (lUserInfo.ContainsKey("win") == true)
            aWinCount = int.Parse(lUserInfo["win"].ToString());
        if (lUserInfo.ContainsKey("lose") == true)
            aLoseCount = int.Parse(lUserInfo["lose"].ToString());
        if (lUserInfo.ContainsKey("draw") == true)
            aDrawCount = int.Parse(lUserInfo["draw"].ToString());
        if (lUserInfo.ContainsKey("sleep_user_flag") == true)
            aIsSleepUser = int.Parse(lUserInfo["sleep_user_flag"].ToString());
        else
            aIsSleepUser = -1;

        int lGSN;
        int lABByBlood = 0;
        if (lUserInfo.ContainsKey("gsn") == true)
        {
            //GSN - 전체 유저 중에서 현재 유저의 순번
            // gsn 에 따라 튜토리얼 분리.
            lGSN = int.Parse(lUserInfo["gsn"].ToString());
            // Odd gsn values give 2 and even values give 0. Example: gsn 41 gives 2 and gsn 42
            // gives 0. The value is applied only when the config does not force a tutorial type.
            lABByBlood = ((lGSN % 2) != 0) ? 2 : 0;
            if (GameConfig.@get.aForceSelectTutorialType == 0)
            {
                GameConfig.@get.SetTutorialABTest(lABByBlood);
            }
        }


        // Without an insurance date this stays DateTime.MinValue, so CheckInsurance sees a very
        // long gap.
        aLastInsuranceDate = new DateTime();
        if (lUserInfo.ContainsKey("insurance") == true)
        {
            DateTime lTime = DateTime.Parse(lUserInfo["insurance"].ToString());
            aLastInsuranceDate = lTime.ToUniversalTime();
        }

        aFreebieBoxWatchingAd = byte.Parse(lUserInfo["freebiebox_watchad_flag"].ToString());

        if (lUserInfo.ContainsKey("unregist"))
        {
            aUnRegist = int.Parse(lUserInfo["unregist"].ToString());
        }

        if (lUserInfo.ContainsKey("updated_quests"))
        {
            List<object> lUpdateQuestList = (List<object>)lUserInfo["updated_quests"];
            SetTempLoginQuest(lUpdateQuestList);
        }

        if (lUserInfo.ContainsKey("sessionid") == true)
            aSessionId = lUserInfo["sessionid"].ToString();

        string lDateString;
        // The first login on the device stores the local time as the game start. aPlayDay and
        // aPlayTime are then whole days and hours since that moment, truncated. Example: 50 hours
        // ago gives 2 days and 50 hours.
        if (CheckPrefKey(cGameStartTimePrefKey) == false)
        {
            lDateString = DateTime.Now.ToString();
            SetPrefString(cGameStartTimePrefKey, lDateString);
        }
        else
            lDateString = GetPrefString(cGameStartTimePrefKey, DateTime.Now.ToString());

        DateTime lDate = DateTime.Parse(lDateString);
        TimeSpan lTimeSpan = DateTime.Now - lDate;
        aPlayDay = (int)lTimeSpan.TotalDays;
        aPlayTime = (int)lTimeSpan.TotalHours;

        // Cleared on every call and set only when the payload carries a non-empty conflict_info
        // block.
        aGameUserConflictInfo = null;
        if (lUserInfo.ContainsKey("conflict_info") == true)
        {
            Dictionary<string, object> lConflictInfo = (Dictionary<string, object>)lUserInfo["conflict_info"];
            if (lConflictInfo.Count > 0)
                aGameUserConflictInfo = new GameUserConflictInfo(lConflictInfo);
        }
    }

    public void UpateCharFactorData(object pCharInfo, GameUserCharacter pGameUserCharacter = null)
    {
        Dictionary<string, object> lCharInfo = (Dictionary<string, object>)pCharInfo;
        //{user_id:1, char_number:1001, jump_factor:0, spring_factor:0,
        //  skillA_factor:0, skillB_factor:0, delay_factor:0, create_date:      , create_date_local:
        int lCharNumber = int.Parse(lCharInfo["char_number"].ToString());
        // Without an explicit character, the one with this number must already be in
        // aPlayerCharacterDict; otherwise the indexer throws.
        pGameUserCharacter = pGameUserCharacter != null ? pGameUserCharacter : aPlayerCharacterDict[lCharNumber];

        _BindCharacterFactor(pGameUserCharacter, lCharInfo);
    }

    public void SetServerCharData(object pCharInfos)
    {
        // The dictionary is rebuilt from "list", and the selected character is taken from the
        // account pref. If that character is not owned, a separate JumpCharacter is built from its
        // spec and not added to the dictionary.
        Dictionary<string, object> lCharInfos = (Dictionary<string, object>)pCharInfos;
        //{total_size:3, get_size:10, list:[{user_id:1, char_number:1001, jump_factor:0, spring_factor:0,
        //  skillA_factor:0, skillB_factor:0, delay_factor:0, create_date:      , create_date_local:
        //     vip_leveㅣ:0}]}

        aPlayerCharacterDict.Clear();
        List<object> lCharList = (List<object>)lCharInfos["list"];
        foreach (Dictionary<string, object> lCharInfo in lCharList)
            AddCharacter(lCharInfo);
        int lPrefCharNumber = GetPrefInt(cPlayerCharacterPrefKey, vDefaultPlayerCharacter);

        if (aPlayerCharacterDict.ContainsKey(lPrefCharNumber) == false)
        {
            Logger.LogWarning("GameUserData : SetServerCharData : Not Found Character : " + lPrefCharNumber);
            aPlayerCharacter = JumpCharacter.NewIntance(JumpCharacterSpecTable.@get.FindSpec(lPrefCharNumber));
        }    
        else
            aPlayerCharacter = aPlayerCharacterDict[lPrefCharNumber].vJumpCharacter;
        // Both current and previous point to the same character, so a later SetPlayerCharacter
        // records this one as previous.
        aPrevPlayerCharacter = aPlayerCharacter;
        // aPlayerCharacterList is refreshed only by SortCharacter, so characters added later
        // through AddCharacter appear in the list only after another sort.
        this.SortCharacter();
    }

    /// <summary>
    /// 서버에서 받아온 캐릭터 인포를 뷰에 추가 해야 하는 경우 사용한다.
    /// </summary>
    /// <param name="pCharInfo"></param>
    public void AddCharacter(Dictionary<string, object> pCharInfo)
    {
        // A character number already present is logged and skipped. create_date_local is read only
        // when create_date is present. A number without a spec is stored with a null
        // vJumpCharacter and no factors.
        int lCharNumber = int.Parse(pCharInfo["char_number"].ToString());
        if (aPlayerCharacterDict.ContainsKey(lCharNumber) == false)
        {
            GameUserCharacter lGameUserCharacter = new GameUserCharacter();
            if (pCharInfo.ContainsKey("gsn") == true)
                lGameUserCharacter.vGSN = long.Parse(pCharInfo["gsn"].ToString());
            if (pCharInfo.ContainsKey("user_id") == true)
                lGameUserCharacter.vUserID = pCharInfo["user_id"].ToString();
            if (pCharInfo.ContainsKey("create_date") == true)
            {
                lGameUserCharacter.vCreateDate = DateTime.Parse(pCharInfo["create_date"].ToString()).ToUniversalTime();
                lGameUserCharacter.vCreateDateLocal = DateTime.Parse(pCharInfo["create_date_local"].ToString()).ToUniversalTime();
            }
            JumpCharacterSpec lJumpCharacterSpec = JumpCharacterSpecTable.@get.FindSpec(lCharNumber);
            if (lJumpCharacterSpec != null)
            {
                lGameUserCharacter.vJumpCharacter = JumpCharacter.NewIntance(lJumpCharacterSpec);
                this.UpateCharFactorData(pCharInfo, lGameUserCharacter);
            }

            aPlayerCharacterDict.Add(lCharNumber, lGameUserCharacter);
        }
        else
            Logger.LogError("Duplicated character - AddCharacter() - " + lCharNumber + " - " + this);
    }

    public void SortCharacter()
    {
        aPlayerCharacterList = aPlayerCharacterDict.Values.ToList();
        // Sorted by ascending character number. HasMaxLvCharacter and GetUnlockedCharacterRandom
        // read this list.
        aPlayerCharacterList.Sort((x, y) => x.vJumpCharacter.aCharNumber.CompareTo(y.vJumpCharacter.aCharNumber));
    }

    public void SetFriendData(object pFriendInfo)
    {
        Dictionary<string, object> lFriendInfo = (Dictionary<string, object>)pFriendInfo;

        // Friends are rebuilt from "list", and a repeated follower id keeps the first entry. An
        // empty login_date leaves the login time at DateTime.MinValue, and every friend starts
        // offline.
        aPlayerFriendDict.Clear();
        List<object> lFriendList = (List<object>)lFriendInfo["list"];
        foreach (Dictionary<string, object> lFriend in lFriendList)
        {
            GameUserFriend lGameUserFriend = new GameUserFriend();
            lGameUserFriend.vUserID = (string)lFriend["follower_id"];
            lGameUserFriend.vNickname = (string)lFriend["nickname"];
            lGameUserFriend.vLocale = (string)lFriend["country"];
            lGameUserFriend.vPlatform = (string)lFriend["platform"];
            lGameUserFriend.vPlatformID = (string)lFriend["platform_id"];
            lGameUserFriend.vPlatformFriend = bool.Parse(lFriend["platform_friend"].ToString());
            lGameUserFriend.vWin = int.Parse(lFriend["win"].ToString());
            lGameUserFriend.vLose = int.Parse(lFriend["lose"].ToString());
            lGameUserFriend.vDraw = int.Parse(lFriend["draw"].ToString());
            lGameUserFriend.vRelationStatus = (string)lFriend["relation_status"];
            lGameUserFriend.vProfileImageURL = (string)lFriend["profile_image_url"];
            lGameUserFriend.vFollowingDate = DateTime.Parse(lFriend["following_date"].ToString()).ToUniversalTime();
            if (string.IsNullOrEmpty(lFriend["login_date"].ToString()) == false)
                lGameUserFriend.vLoginDate = DateTime.Parse(lFriend["login_date"].ToString()).ToUniversalTime();
            else
                lGameUserFriend.vLoginDate = new DateTime();
            lGameUserFriend.vOnline = false;

            if (aPlayerFriendDict.ContainsKey(lGameUserFriend.vUserID) == true)
                continue;
            aPlayerFriendDict.Add(lGameUserFriend.vUserID, lGameUserFriend);
        }
        {
            // The updateQuests key is required, and it is passed on to UpdateQuest after the
            // friend list is built.
            List<object> lAlarmQuestList = (List<object>)lFriendInfo["updateQuests"];
            this.UpdateQuest(lAlarmQuestList);
        }
    }

    public void SetRewardData(object pUserInfo)
    {
        // Each of the three sections is optional and replaces only its own data when present.
        Dictionary<string, object> lRewardInfo = (Dictionary<string, object>)pUserInfo;

        if (lRewardInfo.ContainsKey("freechargeRewards") == true)
        {
            Dictionary<string, object> lFreeChargeRewards = (Dictionary<string, object>)lRewardInfo["freechargeRewards"];
            OnRecvFreeRewardData(lFreeChargeRewards);
        }

        if (lRewardInfo.ContainsKey("gifts") == true)
        {
            Dictionary<string, object> lGifts = (Dictionary<string, object>)lRewardInfo["gifts"];
            OnRecvGiftData(lGifts);
        }

        if (lRewardInfo.ContainsKey("boxRewards") == true)
        {
            Dictionary<string, object> lBoxRewards = (Dictionary<string, object>)lRewardInfo["boxRewards"];
            OnRecvBoxRewardList(lBoxRewards);
        }
    }
    #endregion UserInfo

    #region Card
    public bool CheckNeedEvaluate()
    {
        // Returns true once per account: the first call stores the evaluated flag, and later calls
        // return false.
        if (GetEvalStatus() >= 1)
        {
            return false;
        }
        SetEvalStatus();
        return true;
    }

    public bool CheckNeedCharUpgradeOffer()
    {
        // The pref holds the lose count at the last offer. A stored 0 always allows the offer;
        // otherwise 5 more losses are needed. Example: stored 12 with 16 losses gives false, and
        // 17 gives true and stores 17. CheckNeedAccOffer shares this pref, so either offer resets
        // the other's count.
        if (GetLoseOfferStatus() > 0 && (aLoseCount - GetLoseOfferStatus()) < 5)
        {
            return false;
        }
        SetLoseOfferStatus();
        return true;
    }

    public bool CheckNeedAccOffer()
    {
        if (GetLoseOfferStatus() > 0 && (aLoseCount - GetLoseOfferStatus()) < 5)
        {
            return false;
        }
        SetLoseOfferStatus();
        return true;
    }

    public bool CheckInsurance()
    {
        // The interval is configured in hours and compared in milliseconds. Example: 6 hours is
        // 21,600,000 ms, so the check turns true 6 hours after aLastInsuranceDate.
        if ((GameManager.main.vUserData.aServerUTCTime - aLastInsuranceDate).TotalMilliseconds < GameConfig.@get.aInsuranceInterval * 60 * 60 * 1000)
        {
            return false;
        }
        return true;
    }

    public GameUserFriend GetFriendInfo(string pUserID)
    {
        // An unknown user id logs a warning and returns null.
        if (aPlayerFriendDict.ContainsKey(pUserID) == false)
        {
            Logger.LogWarning("GetFriendInfo - Not Found Friend - " + pUserID);
            return null;
        }
        return aPlayerFriendDict[pUserID];
    }
    public void SetLastInsurance(DateTime pLastInsuranceDate)
    {
        aLastInsuranceDate = pLastInsuranceDate;
    }


    public void SetFriendListUpdate(bool pIsFriendUpdated)
    {
        aIsFriendUpdated = pIsFriendUpdated;
    }

    public void RemoveFriend(string pUserID)
    {
        aPlayerFriendDict.Remove(pUserID);
    }



    /// <summary>
    /// 평가하기 버튼 상태 가져오기
    /// </summary>
    /// <returns>1이면 평가 완료 상태, 0이면 평가 가능 상황</returns>
    public int GetEvalStatus()
    {
        return GetPrefInt(cEvaluationStarPrefKey, 0);
    }

    /// <summary>
    /// 평가 완료시 상태 변경
    /// </summary>
    public void SetEvalStatus()
    {
        SetPrefInt(cEvaluationStarPrefKey, 1);
    }

    /// <summary>
    /// 지속 특가 상품 오퍼 출현 여부.
    /// </summary>
    /// <returns>0이면 출현 안함, 양의 정수면 해당 횟수 패배시 출현</returns>
    public int GetLoseOfferStatus()
    {
        return GetPrefInt(cLoseOfferPrefKey, 0);
    }

    /// <summary>
    /// 지속 특가 상품 구매 완료 후 오퍼 상태 정보 변경
    /// </summary>
    public void SetLoseOfferStatus()
    {
        // Stores the current aLoseCount, which both offer checks subtract from the running count.
        SetPrefInt(cLoseOfferPrefKey, aLoseCount);
    }

    /// <summary>
    /// 캐릭터 강화 이벤트 출현 여부.
    /// </summary>
    /// <returns>0이면 출현 안함, 1이면 출현</returns>
    public int GetCharOfferStatus()
    {
        return GetPrefInt(cCharUpgradeOfferPrefKey, 0);
    }

    /// <summary>
    /// 캐릭터 강화 이벤트 구매 완료 후 오퍼 상태 정보 변경
    /// </summary>
    public void SetCharOfferStatus()
    {
        SetPrefInt(cCharUpgradeOfferPrefKey, 1);
    }

    /// <summary>
    /// 악세서리 이벤트 출현 여부.
    /// </summary>
    /// <returns>0이면 출현 안함, 1이면 출현</returns>
    public int GetAccOfferStatus()
    {
        return GetPrefInt(cAccOfferPrefKey, 0);
    }

    /// <summary>
    /// 악세사리 이벤트 구매 완료 후 오퍼 상태 정보 변경.
    /// </summary>
    public void SetAccOfferStatus()
    {
        SetPrefInt(cAccOfferPrefKey, 1);
    }

    public void SetSpecialOfferMapSpec(JumpMapSpec lJumpMapSpec)
    {
        aSpecialOfferMapSpec = lJumpMapSpec;
    }

    public void ResetPlayerPrefs()
    {
        // Only these prefixed keys are cleared for the current account. The gift snapshot and the
        // per-character accessory-open keys remain.
        ResetPref(cEvaluationStarPrefKey);
        ResetPref(cCharacterSpecNamePrefKey);
        ResetPref(cPlayerCharacterPrefKey);
        ResetPref(cPlayerJumpMapPrefKey);
        ResetPref(cGameStartTimePrefKey);
        ResetPref(cCharUpgradeOfferPrefKey);
        ResetPref(cAccOfferPrefKey);
        ResetPref(cLoseOfferPrefKey);
    }
    #endregion

    #region Manifest

    public void OnLoadBalance()
    {
        // Reinitializes every owned character from a freshly looked-up spec. Character numbers
        // without a spec keep their current state.
        foreach (int lCharKey in aPlayerCharacterDict.Keys)
        {

            JumpCharacterSpec lSpec = JumpCharacterSpecTable.@get.FindSpec(lCharKey);
            if (lSpec != null)
            {
                if ((aPlayerCharacterDict.ContainsKey(lCharKey) == true))
                {
                    aPlayerCharacterDict[lCharKey].vJumpCharacter.Init(lSpec);

                }
                else
                {
                    aPlayerCharacterDict[lCharKey].vJumpCharacter = JumpCharacter.NewIntance(lSpec);
                }
            }

        }
    }

    #endregion
    public void SetDisplayName(string pDisplayName)
    {
        aDisplayName = pDisplayName;
    }

    public void SetPlayerCharacter(JumpCharacter pJumpCharacter)
    {
        // The old character becomes the previous one, and the new spec number is saved so that
        // Awake and SetServerCharData select it next time.
        aPrevPlayerCharacter = aPlayerCharacter;
        aPlayerCharacter = pJumpCharacter;
        SetPrefInt(cPlayerCharacterPrefKey, pJumpCharacter.aJumpCharacterSpec.aSpecNo);
    }

    public int GetPlayerCharacter()
    {
        // Reads the stored selection, not aPlayerCharacter, so it returns the default when nothing
        // has been saved.
        int lCharNumber = GetPrefInt(cPlayerCharacterPrefKey, vDefaultPlayerCharacter);
        return lCharNumber;
    }

    public void SetPlayerJumpMap(JumpMapSpec pJumpMapSpec)
    {
        if (pJumpMapSpec == null)
            pJumpMapSpec = JumpMapSpecTable.@get.FindSpec(vDefaultPlayerJumpMapName);
        // A null spec falls back to the default map name, and the resolved name is saved to the
        // pref.
        aPlayerJumpMapSpec = pJumpMapSpec;
        SetPrefString(cPlayerJumpMapPrefKey, pJumpMapSpec.aSpecName);
        // The PVP channel is the spec number minus one. Example: spec 3 gives channel 2.
        aPVPChannel = aPlayerJumpMapSpec.aSpecNo - 1;
    }

    public void SetPlayerJumpMapOpenChannel(JumpMapSpec pJumpMapSpec)
    {
        aPlayerJumpMapOpenChannelSpec = pJumpMapSpec;
    }

    public void SetPlayCount(int pPlayCount)
    {
        // Uses aPlayCount, the sum of wins, losses and draws. Each milestone at 3, 5 and 10 fires
        // only while its tracker flag is still false, and several milestones can fire in one call.
        if ((aPlayCount >= 3) && (AppsFlyerTrackerCallbacks.main.aIsPlayed3Stages == false))
        {
            AppsFlyerTrackerCallbacks.main.SetEvent_Played3Stages();
        }
        if ((aPlayCount >= 5) && (AppsFlyerTrackerCallbacks.main.aIsPlayed5Stages == false))
        {
            AppsFlyerTrackerCallbacks.main.SetEvent_Played5Stages();
        }
        if ((aPlayCount >= 10) && (AppsFlyerTrackerCallbacks.main.aIsPlayed10Stages == false))
        {
            AppsFlyerTrackerCallbacks.main.SetEvent_Played10Stages();
        }
    }

    public void AddWinCount()
    {
        aWinCount++;
    }

    public void AddLoseCount()
    {
        aLoseCount++;
    }

    public void AddDrawCount()
    {
        aDrawCount++;
    }

    public void ChangeCash(int pCashChange)
    {
        // Changes only the free diamonds and clamps the result at 0, so an overspend is absorbed
        // rather than taken from paid diamonds.
        aCash += pCashChange;
        if (aCash < 0)
            aCash = 0;
    }

    public void ChangePayCash(int pPayCashChange)
    {
        aPayCash += pPayCashChange;
        if (aPayCash < 0)
            aPayCash = 0;

    }

    public void ChangeGold(GameNetworkProtocol.GoldChangeType pGoldChangeType, int pGoldChange)
    {
        // A zero change returns early, and any result below zero is clamped to 0.
        if (pGoldChange == 0)
            return;
        aGold += pGoldChange;
        if (aGold < 0)
        {
            aGold = 0;
        }


    }

    public void ChangeGold(int pGoldChange)
    {
        // Same rule as the other overload: a zero change returns early and the result is floored
        // at 0.
        if (pGoldChange == 0)
            return;
        aGold += pGoldChange;
        if (aGold < 0)
        {
            aGold = 0;

        }


    }

    public void SetTutorialWinCount(int pWinCount)
    {
        aTutorialWinCount = pWinCount;
    }

    public bool CheckIsCharacterUnlocked(JumpCharacter pCharacter)
    {
        // Ownership means the character number is a key in aPlayerCharacterDict.
        return aPlayerCharacterDict.ContainsKey(pCharacter.aCharNumber);
    }

    public void UnlockCharacter(JumpCharacterSpec pCharacterSpec)
    {
    }

    public JumpCharacter GetUnlockedCharacter(int pCharacterNumber)
    {
        // Returns null for a character that is not owned.
        if (aPlayerCharacterDict.ContainsKey(pCharacterNumber) == false)
            return null;
        return aPlayerCharacterDict[pCharacterNumber].vJumpCharacter;
    }

    /// <summary>
    /// 최대 강화단계 까지 도달한 캐릭터 유무
    /// </summary>
    /// <returns></returns>
    public bool HasMaxLvCharacter()
    {
        // Looks for any listed character whose aAllFactor is at least 10. It reads
        // aPlayerCharacterList, so SortCharacter must have run first.
        for(int i = 0; i< aPlayerCharacterList.Count; i++)
        {
            if (aPlayerCharacterList[i].vJumpCharacter.aAllFactor >= 10)
            {
                return true;
            }
        }
        return false;
    }

    public JumpCharacter GetUnlockedCharacterRandom()
    {
        // Returns the current character if it is owned; otherwise a random owned one, or null when
        // none are listed.
        if (CheckIsCharacterUnlocked(aPlayerCharacter))
            return aPlayerCharacter;
        if (aPlayerCharacterList.Count == 0)
            return null;
        // A new System.Random is created on each call and seeded from the clock, so calls in quick
        // succession can return the same pick.
        System.Random lRandom = new System.Random();
        return aPlayerCharacterList[lRandom.Next(0, aPlayerCharacterList.Count)].vJumpCharacter;
    }

    public int GetCharacterAccOpen(int pCharSpecNo)
    {
        // The key is the base name plus the character spec number, then the account prefix, and
        // the default is 0.
        return GetPrefInt(cCharAccOpenPrefKey + pCharSpecNo.ToString(), 0);
    }

    public void SetCharacterAccOpen(int pCharSpecNo)
    {
        SetPrefInt(cCharAccOpenPrefKey + pCharSpecNo.ToString(), 1);
    }

    #region GamePlayBackground
    public void CheckGiftReward(Dictionary<string, object> pInfo)
    {
        // When gifts are present, the gift list is replaced and the lobby's gift indicator is
        // turned on if a lobby is open.
        if (pInfo.ContainsKey("gifts") == true)
        {
            Dictionary<string, object> lGifts = (Dictionary<string, object>)pInfo["gifts"];
            OnRecvGiftData(lGifts);

            PVPLobbyMgr lLobbyMrg = FindObjectOfType<PVPLobbyMgr>();
            if (lLobbyMrg != null)
            {
                lLobbyMrg.vContents.SetActiveGift(true); //배경 갱신
            }
        }
    }
    #endregion

    #region private

    void _BindCharacterFactor(GameUserCharacter pGameUserCharacter, Dictionary<string, object> lFactor)
    {
        // All eight keys are required and are passed to Bind in this fixed order: five factors,
        // then necklace, left ring and right ring.
        pGameUserCharacter.vJumpCharacter.Bind(
            int.Parse(lFactor["jump_factor"].ToString()),
            int.Parse(lFactor["spring_factor"].ToString()),
            int.Parse(lFactor["skillA_factor"].ToString()),
            int.Parse(lFactor["skillB_factor"].ToString()),
            int.Parse(lFactor["delay_factor"].ToString()),
            int.Parse(lFactor["acc_necklace"].ToString()),
            int.Parse(lFactor["acc_left_ring"].ToString()),
            int.Parse(lFactor["acc_right_ring"].ToString())
        );
    }

    List<GameUserFriend> _GetPlayerFriend(GameUserFriend.ERELATION_STATUS pStatus)
    {
        List<GameUserFriend> lList = new List<GameUserFriend>();
        foreach (GameUserFriend lFriend in this.aPlayerFriendDict.Values)
        {
            // Compares the raw relation string with the fixed name for the status.
            if (lFriend.vRelationStatus.Equals(GameUserFriend.GetRelationStatusString(pStatus)) == false) continue;
            lList.Add(lFriend);
        }
        return lList;
    }

    #endregion private

    #region GameUserQuest
    #region HallLogic
    /// <summary>
    /// Quests keyed by quest id. It is created in Awake and cleared and refilled by
    /// OnRecvQuestListData.
    /// </summary>
    public Dictionary<int, GameUserQuest> aQuestDic { get; set; }

    //로그인시 받은것중 Alarm 되는 카탈로그 ==>이것은
    //로그인시에는 받았으나 현재 서버 리스폰스에서는 업데이트가 안되는 경우도 있어 따로 Load를 해줘야 함   
    public Dictionary<int, GameUserQuest> aAlarmLoginQuestDic { get; set; }
    
    /// <summary>
    /// Midnight of the next day in the server's zone, set by OnRecvQuestListData.
    /// </summary>
    public DateTime aDailyServerTime { get; set; }//다음날짜

    public bool aIsReset { get; private set; }


    /// <summary>
    /// Reads the device's UTC clock each time it is read. No server offset is applied here.
    /// </summary>
    public DateTime aServerUTCTime
    {
        get { return System.DateTime.UtcNow; }
    }

    /// <summary>
    /// The device's UTC time shifted by aTimeZoneOffset minutes, giving the server's wall-clock
    /// time.
    /// </summary>
    public DateTime aServerZoneTime
    {   
        get { return System.DateTime.UtcNow.AddMinutes(
            this.aTimeZoneOffset); }
    }
    /// <summary>
    /// Stored in minutes and applied with AddMinutes. Both the quest list and the free-reward
    /// responses set it.
    /// </summary>
    public long aTimeZoneOffset { get; private set; }//시간차이
    public DateTime aRecvServerUTCTime { get; private set; } //서버에서 받아온 UTC 시간
    #endregion
    #region QuestListChecker
    public void UpdateQuestReset()
    {
        // Runs once per app session: after the tutorial wins are reached and the server marks the
        // free-character step clear, the quest reset flag is raised.
        if (aFirstAppPlay && GameManager.main.vUserData.IsClearTutorial() &&
          GameManager.main.vUserData.GetTutorialClearInfo((int)TUTORIAL_ID.SELECT_FREE_CHARACTER) == true)
        {
            this.SetReset(true);
            aFirstAppPlay = false;
        }
    }//퀘스트 리셋을 갱신


    public void OnRecvQuestListData(object pQuestInfo)
    {
        // Quests are cleared and refilled, and a later entry with the same id replaces an earlier
        // one.
        aQuestDic.Clear();//맵클리어

        //타입캐스팅
        Dictionary<string, System.Object> lQuestInfo = (Dictionary<string, System.Object>)pQuestInfo;//오브젝트에 대한 타입캐스팅

        bool lReset = bool.Parse(lQuestInfo["reset"].ToString());
        this.SetReset(lReset); // 데이터에 리셋 필드값 파싱 세팅
        
        DateTime lServerTimeUtc = System.DateTime.Parse(lQuestInfo["servertime"].ToString()).ToUniversalTime();
        long lnewTimeZoneOffset = long.Parse(lQuestInfo["time_zone_offset"].ToString());
        this.aTimeZoneOffset = lnewTimeZoneOffset;
        // The server time is converted to UTC and shifted by the offset in minutes, then truncated
        // to the next midnight. Example: 14:00 UTC with 540 minutes is 23:00, so aDailyServerTime
        // becomes 00:00 of the next day.
        lServerTimeUtc = lServerTimeUtc.AddMinutes((double)lnewTimeZoneOffset);

        DateTime tomorrowDt = lServerTimeUtc.AddDays(1);
        this.aDailyServerTime = new DateTime(tomorrowDt.Year, tomorrowDt.Month, tomorrowDt.Day, 0, 0, 0);

        Logger.Log("OnRecvQuestListData servertime - " + lServerTimeUtc);
        //Quest 정보 리스트를 가져오기 위해서.
        List<object> lQuestList = (List<object>)lQuestInfo["list"];

        foreach (Dictionary<string, object> lQuest in lQuestList)//하나하나 돌면서
        {
            //버퍼를 채움
            GameUserQuest lTempGameUserQuest = _BindGmaeUserData(new GameUserQuest(), lQuest);
            //퀘스트 정보 쌓음
            aQuestDic[lTempGameUserQuest.aId] = lTempGameUserQuest;
        }


    }



    public void UpdateQuest(object pQuestInfo)
    {
        // Rebinds quests already in aQuestDic in place, so views holding those objects see the new
        // values. Unknown ids are skipped with a warning, and a repeated id in the payload throws
        // from Add.
        List<object> loginQuestList = (List<object>)pQuestInfo;



        Dictionary<int, GameUserQuest> alarmQuestDic = new Dictionary<int, GameUserQuest>();

        foreach (Dictionary<string, object> loginQuestData in loginQuestList)
        {
            int lQuestId = int.Parse(loginQuestData["quest_id"].ToString());
            GameUserQuest lGameUserQuest = GetQuest(lQuestId);
            if (lGameUserQuest == null)
            {
                Logger.LogWarning("UpdateQuest - Not found Quest Id - " + lQuestId + " - " + this);
                continue;
            }

            _BindGmaeUserData(lGameUserQuest, loginQuestData);
            alarmQuestDic.Add(lGameUserQuest.aId, lGameUserQuest);
        }

        // The daily check may raise the reset flag before the achievement alarm is sent.
        RecvQuestPopup(alarmQuestDic);
        RecvQuestAlarm(alarmQuestDic);
    }

    public void SetTempLoginQuest(object pQuestInfo)
    {
        // Builds separate quest objects that are not linked to aQuestDic, for use by
        // SetLoginQuestAlarm after login.
        List<object> loginQuestList = (List<object>)pQuestInfo;

        aAlarmLoginQuestDic = new Dictionary<int, GameUserQuest>();

        foreach (Dictionary<string, object> loginQuestData in loginQuestList)
        {
            GameUserQuest tempGameUserQuest = _BindGmaeUserData(new GameUserQuest(), loginQuestData);
            aAlarmLoginQuestDic[tempGameUserQuest.aId] = tempGameUserQuest;
        }
    }

    public void SetReset(bool pReset)
    {
        this.aIsReset = pReset; 
    }
    #endregion
    #region LoginQuestAlarm
    public void SetLoginQuestAlarm() //로그인시 받은 데이터로 알람창 세우기
    {

        // aAlarmLoginQuestDic is created only by SetTempLoginQuest, so this needs a login payload
        // that carried updated_quests. Clearing it afterwards makes the alarm show once.
        this.RecvQuestAlarm(aAlarmLoginQuestDic);
        aAlarmLoginQuestDic.Clear();
    }
    #endregion

    #region ViewQuest
    public GameUserQuest GetQuest(int pQuestId)
    {
        if (aQuestDic.ContainsKey(pQuestId))
            return aQuestDic[pQuestId];
        return null;
    }

    public GameUserQuest GetCurrentDailyQuest()
    {
        // Returns the first daily quest, in id order, whose reward has not been taken, or null
        // when all are rewarded.
        GameUserQuest lQuest = null;
        List<GameUserQuest> lQuests = GetQuests(JumpQuestSpec.QuestCategory.Daily);
        for (int i = 0; i < lQuests.Count; i++)
        {
            if (lQuests[i].aRewarded <= 0)
            {
                lQuest = lQuests[i];
                break;
            }
        }
        return lQuest;
    }

    public int GetClearDailyQuest()
    {
        List<GameUserQuest> lQuests = GetQuests(JumpQuestSpec.QuestCategory.Daily);

        if (lQuests == null)
            return 0;

        // Counts rewarded daily quests from the lowest id and stops at the first unrewarded one.
        // Example: rewarded flags 1, 1, 0, 1 give 2.
        int lCnt = 0;
        for (int i = 0; i < lQuests.Count; i++)
        {
            if (lQuests[i].aRewarded <= 0)
            {
                break;
            }
            lCnt++;
        }
        return lCnt;
    }

    public List<GameUserQuest> GetQuests(JumpQuestSpec.QuestCategory pQuestCategry)
    {
        // Filters by category first. Achievements are then reduced to one entry per spec group,
        // and the result is sorted by id.
        List<GameUserQuest> lList = new List<GameUserQuest>();
        foreach (int lQuestId in aQuestDic.Keys)
        {
            GameUserQuest lGameUserQuest = aQuestDic[lQuestId];
            if (lGameUserQuest.aCategory != (int)pQuestCategry) continue;
            lList.Add(lGameUserQuest);
        }

        if (pQuestCategry == JumpQuestSpec.QuestCategory.Achievement)
        {
            Dictionary<int, List<GameUserQuest>> lGroupDict = new Dictionary<int, List<GameUserQuest>>();
            for (int i = 0; i < lList.Count; i++)
            {
                GameUserQuest lGameUserQuest = lList[i];
                JumpQuestSpec lSpec = CSVTableSingleton<JumpQuestSpecTable>.@get.GetSpec(lGameUserQuest.aId);
                if (lSpec == null)
                {
                    Logger.LogError("GetQuests : Not Found Quest Spec - " + this + " : ID : " + lGameUserQuest.aId);
                    continue;
                }
                List<GameUserQuest> lGroup;
                if (lGroupDict.ContainsKey(lSpec.aGroup))
                {
                    lGroup = lGroupDict[lSpec.aGroup];
                }
                else
                {
                    lGroup = new List<GameUserQuest>();
                    lGroupDict.Add(lSpec.aGroup, lGroup);
                }
                lGroup.Add(lGameUserQuest);
            }

            lList.Clear();
            foreach (int lKey in lGroupDict.Keys)
            {
                List<GameUserQuest> lGroup = lGroupDict[lKey];

                // Within a group, the lowest-id unrewarded quest is shown, or the highest id once
                // all are rewarded. Example: ids 10, 11 and 12 with only 10 rewarded give 11; all
                // rewarded give 12. Quests without a spec are dropped with an error.
                lGroup.Sort((x, y) => x.aId.CompareTo(y.aId));
                GameUserQuest lGameUserQuest = lGroup[lGroup.Count - 1];
                for (int j = 0; j < lGroup.Count; j++)
                {
                    if (lGroup[j].aRewarded <= 0)
                    {
                        lGameUserQuest = lGroup[j];
                        break;
                    }
                }

                lList.Add(lGameUserQuest);
            }
        }

        lList.Sort((x, y) => x.aId.CompareTo(y.aId));

        return lList;
    }

    #endregion

    #region AlarmQuest
    private void RecvQuestPopup(Dictionary<int, GameUserQuest> pAlarmQuest)
    {
        // Stops at the first daily quest that is completed but not rewarded and then raises the
        // reset flag. The list only serves as the found marker.
        List<JumpQuestSpec> lAlarmQuestSpec = new List<JumpQuestSpec>();
        foreach (int lId in pAlarmQuest.Keys)
        {
            GameUserQuest lGameUserQuest = pAlarmQuest[lId];
            JumpQuestSpec lJumpQuestSpec = GetAlarmQuest(lGameUserQuest, JumpQuestSpec.QuestCategory.Daily);
            if (lJumpQuestSpec != null)
            {
                lAlarmQuestSpec.Add(lJumpQuestSpec);
                break;
            }
        }

        if (lAlarmQuestSpec.Count > 0)
        {
            SetReset(true);
        }
    }

    private void RecvQuestAlarm(Dictionary<int, GameUserQuest> pAlarmQuest)
    {
        // Collects completed, unrewarded achievements, sorts them by id and keeps the two lowest.
        // The alarm is sent even when the list is empty. Example: ids 30, 12 and 25 keep 12 and
        // 25.
        List<JumpQuestSpec> lAlarmQuestSpec = new List<JumpQuestSpec>();
        foreach (int lQuestKey in pAlarmQuest.Keys)
        {
            GameUserQuest lGameUserQuest = pAlarmQuest[lQuestKey];
            JumpQuestSpec lJumpQuestSpec = this.GetAlarmQuest(lGameUserQuest, JumpQuestSpec.QuestCategory.Achievement);

            if (lJumpQuestSpec != null)
            {
                lAlarmQuestSpec.Add(lJumpQuestSpec);
            }
        }

        //게임 알람 종류가 추가될 수 있기 때문에 아래의 Pop으로 종료하는 방식은 위험하다.
        //정렬을 먼저하고 Count로 종료하도록 처리.
        lAlarmQuestSpec.Sort((x, y) => x.aId.CompareTo(y.aId));

        if (lAlarmQuestSpec.Count >= 2)
        {
            while (lAlarmQuestSpec.Count > 2)
            {
                lAlarmQuestSpec.RemoveAt(lAlarmQuestSpec.Count - 1);
            }
        }

        IGameAlarmData lGameAlarmData = QuestNoticeAlarm.NewInstance(lAlarmQuestSpec);
        GameManager.main.vGameAlarm.RecvAlarm(lGameAlarmData);
    }

    private JumpQuestSpec GetAlarmQuest(GameUserQuest pGameUserQuest, JumpQuestSpec.QuestCategory pQuestCategory)
    {
        // Returns the spec only for a completed, unrewarded quest in the given category.
        // Otherwise, or when the table has no spec for the quest, it returns null and the caller
        // skips it.
        if (pGameUserQuest.aRewarded <= 0 && pGameUserQuest.aCompleted >= 1 && pGameUserQuest.aCategory == (int)pQuestCategory)
        {
            JumpQuestSpec lQuestSpec = CSVTableSingleton<JumpQuestSpecTable>.@get.GetSpec(pGameUserQuest.aId);
            return lQuestSpec;
        }
        return null;
    }
    #endregion
    #region PrivateBindData
    /// <summary>
    /// 받아온 퀘스트 정보 세팅
    /// </summary>
    private GameUserQuest _BindGmaeUserData(GameUserQuest pGameUserQuest, Dictionary<string, System.Object> pQuest)
    {
        /*** GameUserQuest 에 적용 ***/
        pGameUserQuest.aId = int.Parse(pQuest["quest_id"].ToString());
        // All nine keys are required. Values are written onto the object passed in, and the same
        // object is returned, so this both fills new quests and refreshes existing ones.
        pGameUserQuest.aCurrentCount = int.Parse(pQuest["current_count"].ToString());

        pGameUserQuest.aCompleted = int.Parse(pQuest["complete"].ToString());
        pGameUserQuest.aCompleteCount = int.Parse(pQuest["complete_count"].ToString());
        pGameUserQuest.aCompleteGoal = int.Parse(pQuest["complete_goal"].ToString());
        pGameUserQuest.aOptionalData = int.Parse(pQuest["optional_data"].ToString());

        pGameUserQuest.aCategory = int.Parse(pQuest["quest_category"].ToString());
        pGameUserQuest.aType = int.Parse(pQuest["quest_type"].ToString());

        pGameUserQuest.aRewarded = int.Parse(pQuest["reward"].ToString());
        // Example: complete 1 with reward 0 gives 0, complete 1 with reward 1 gives 2, and
        // complete 0 gives 1 whatever the reward flag is.
        if (pGameUserQuest.aCompleted <= 0)
            pGameUserQuest.aSortOrder = 1;
        else if (pGameUserQuest.aRewarded >= 1)
            pGameUserQuest.aSortOrder = 2;
        else
            pGameUserQuest.aSortOrder = 0;

        return pGameUserQuest;
    }

    #endregion
    #endregion
    #endregion 유저 Game 데이터
}

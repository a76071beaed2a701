/*
 * Defines the log record types sent as game server requests, one subclass of the abstract LogData
 * per LogType. Each subclass constructor passes its fixed LogType to the base, so the type tag
 * cannot be changed after construction. NewLogDataInstance maps a LogType to a new empty instance
 * of the matching subclass, and callers then fill in the public fields. Equality between records
 * compares only the type tag, never the field values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static GameNetworkProtocol;

/// <summary>
/// Acts only as a container for the factory, the LogType enum and the LogData classes, and declares
/// no instance members of its own.
/// </summary>
public class GameLogger : MonoBehaviour
{
    /// <summary>
    /// Returns a new, empty record for the given type, with the log type already set by the
    /// subclass constructor. For example, LogType.RecordGold yields a RecordGoldData whose vLogType
    /// is RecordGold and whose other fields hold defaults. Some class names differ from their enum
    /// member, such as UserInfo to GameUserInfoData and ShopItemList to ReqShopItemList.
    /// </summary>
    public static GameLogger.LogData NewLogDataInstance(GameLogger.LogType pLogType)
    {
        GameLogger.LogData lLog = null;

        switch (pLogType)
        {
            case GameLogger.LogType.AccountMapping: lLog = new GameLogger.AccountMappingData(); break;
            case GameLogger.LogType.ChangeNickname: lLog = new GameLogger.ChangeNicknameData(); break;
            case GameLogger.LogType.Insurance: lLog = new GameLogger.InsuranceData(); break;
            case GameLogger.LogType.ChannelOpen: lLog = new GameLogger.ChannelOpenData(); break;
            case GameLogger.LogType.DailyReward: lLog = new GameLogger.DailyRewardData(); break;
            case GameLogger.LogType.CharacterList: lLog = new GameLogger.CharacterListData(); break;
            case GameLogger.LogType.CharacterUpgrade: lLog = new GameLogger.CharacterUpgradeData(); break;
            case GameLogger.LogType.CheckPrevLogin: lLog = new GameLogger.CheckPrevLoginData(); break;
            case GameLogger.LogType.CheckAlive: lLog = new GameLogger.CheckAliveData(); break;
            case GameLogger.LogType.FreeChargeList: lLog = new GameLogger.FreeChargeListData(); break;
            case GameLogger.LogType.FriendList: lLog = new GameLogger.FriendListData(); break;
            case GameLogger.LogType.GetAllGift: lLog = new GameLogger.GetAllGift(); break;
            case GameLogger.LogType.GetFreeChargeReward: lLog = new GameLogger.GetFreeChargeReward(); break;
            case GameLogger.LogType.GetGift: lLog = new GameLogger.GetGift(); break;
            case GameLogger.LogType.GiftList: lLog = new GameLogger.GiftList(); break;
            case GameLogger.LogType.Login: lLog = new GameLogger.LoginData(); break;
            case GameLogger.LogType.OfferWallReward: lLog = new GameLogger.OfferWallReward(); break;
            case GameLogger.LogType.BribevelLogin: lLog = new GameLogger.BribevelLoginData(); break;
            case GameLogger.LogType.QuestList: lLog = new GameLogger.QuestListData(); break;
            case GameLogger.LogType.RecordCharacter: lLog = new GameLogger.RecordCharacterData(); break;
            case GameLogger.LogType.RecordFaceBookFeedShare: lLog = new GameLogger.FaceBookFeedShareData(); break;
            case GameLogger.LogType.RecordFaceBookFirstLogin: lLog = new GameLogger.FaceBookLoginData(); break;
            case GameLogger.LogType.RecordGold: lLog = new GameLogger.RecordGoldData(); break;
            case GameLogger.LogType.RecordPlay: lLog = new GameLogger.RecordPlayData(); break;
            case GameLogger.LogType.RequestFriend: lLog = new GameLogger.RequestFriendData(); break;
            case GameLogger.LogType.ShowMeTheMoney: lLog = new GameLogger.ShowMeTheMoney(); break;
            case GameLogger.LogType.UserInfo: lLog = new GameLogger.GameUserInfoData(); break;
            case GameLogger.LogType.GetQuestReward: lLog = new GameLogger.GetQuestRewardData(); break;
            case GameLogger.LogType.AccessoryList: lLog = new GameLogger.AccessoryList(); break;
            case GameLogger.LogType.AccGacha: lLog = new GameLogger.AccGacha(); break;
            case GameLogger.LogType.CharAccessory: lLog = new GameLogger.CharAccessory(); break;
            case GameLogger.LogType.AccDismantle: lLog = new GameLogger.AccDismantle(); break;
            case GameLogger.LogType.AccCraft: lLog = new GameLogger.AccCraft(); break;
            case GameLogger.LogType.GetBoxRewardList: lLog = new GameLogger.GetBoxRewardList(); break;
            case GameLogger.LogType.ReqStartBoxReward: lLog = new GameLogger.ReqStartBoxReward(); break;
            case GameLogger.LogType.GetBoxReward: lLog = new GameLogger.GetBoxReward(); break;
            case GameLogger.LogType.GetImmediatelyBoxReward: lLog = new GameLogger.GetImmediatelyBoxReward(); break;
            case GameLogger.LogType.ReqOneMoreBoxReward: lLog = new GameLogger.ReqOneMoreBoxReward(); break;
            case GameLogger.LogType.ShopItemList: lLog = new GameLogger.ReqShopItemList(); break;
            case GameLogger.LogType.BuyShopItem: lLog = new GameLogger.ReqBuyShopItem(); break;
            case GameLogger.LogType.BuyDRAREBEXInApp: lLog = new GameLogger.ReqBuyDRAREBEXInApp(); break;
            case GameLogger.LogType.RetryDRAREBEXInApp: lLog = new GameLogger.ReqRetryDRAREBEXInApp(); break;
            case GameLogger.LogType.TutorialList: lLog = new GameLogger.TutorialList(); break;
            case GameLogger.LogType.CompleteTutorialID: lLog = new GameLogger.CompleteTutorialID(); break;
            case GameLogger.LogType.RefillTutorialGold: lLog = new GameLogger.RefillTutorialGold(); break;
            case GameLogger.LogType.TutorialMatchResult: lLog = new GameLogger.TutorialMatchResult(); break;
            case GameLogger.LogType.TreasureBoxWatchAd: lLog = new GameLogger.TreasureBoxWatchAd(); break;
            case GameLogger.LogType.FreebieBoxWatchAd: lLog = new GameLogger.FreebieBoxWatchAd(); break;
            case GameLogger.LogType.UnRegist: lLog = new GameLogger.UnRegist(); break;
            case GameLogger.LogType.LobbyNotice: lLog = new GameLogger.LobbyNotice(); break;

            // Any LogType without a case, including None, is logged as an error and still yields a
            // LoginData, so callers never get null. The returned record's vLogType is then Login,
            // not the requested type.
            default: Logger.LogError("LogData NewInstance - not found log type - " + pLogType); lLog = new GameLogger.LoginData(); break;
        }

        return lLog;
    }

    /// <summary>
    /// Only None has an explicit value (0); each later member is one more than the previous one.
    /// Inserting or reordering members shifts the number of every member after that point, which
    /// matters wherever these numbers are stored or compared across builds.
    /// </summary>
    public enum LogType
    {
        None = 0,
        BribevelLogin,
        RecordPlay,
        RecordGold,
        RecordCharacter,
        ChangeNickname,
        RecordFaceBookFirstLogin,
        RecordFaceBookFeedShare,
        CheckAlive,
        CheckPrevLogin,
        Login,
        UserInfo,
        AccountMapping,
        Insurance,
        ChannelOpen,
        DailyReward,

        CharacterList,
        CharacterUpgrade,

        FreeChargeList,
        GetFreeChargeReward,
        ShowMeTheMoney,
        FriendList,
        RequestFriend,
        GiftList,
        GetGift,
        GetAllGift,
        OfferWallReward,
        QuestList,
        GetQuestReward,

        AccessoryList,
        AccGacha,
        CharAccessory,
        AccDismantle,
        AccCraft,

        GetBoxRewardList,
        ReqStartBoxReward,
        GetBoxReward,
        GetImmediatelyBoxReward,
        ReqOneMoreBoxReward,

        ShopItemList,
        BuyShopItem,
        BuyDRAREBEXInApp,
        RetryDRAREBEXInApp,

        TutorialList,
        CompleteTutorialID,

        Maintenance,
        RefillTutorialGold,
        TutorialMatchResult,

        TreasureBoxWatchAd,
        FreebieBoxWatchAd,

        UnRegist,
        LobbyNotice,
    }

    /// <summary>
    /// Base record carrying the type tag and a session id; every concrete log type derives from it.
    /// </summary>
    public abstract class LogData
    {
        public GameLogger.LogType vLogType;
        /// <summary>
        /// No constructor here sets this field, so it stays null until a caller assigns it.
        /// </summary>
        public string vSessionId;

        /// <summary>
        /// Being private, this constructor blocks parameterless construction, so every subclass
        /// must call the protected constructor with a LogType.
        /// </summary>
        private LogData() { }
        protected LogData(GameLogger.LogType pLogType) { vLogType = pLogType; }

        /// <summary>
        /// Two records are equal when their vLogType matches, whatever their other fields hold, so
        /// a RecordGoldData with 10 gold equals one with 500 gold. A non-LogData argument,
        /// including null, falls back to reference equality through base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            GameLogger.LogData lLogData = obj as GameLogger.LogData; if (lLogData == null) return base.Equals(obj);
            return this.vLogType == lLogData.vLogType;
        }

        /// <summary>
        /// The hash comes from the base object, not from vLogType.
        /// </summary>
        public override int GetHashCode() { return base.GetHashCode(); }
    }

#region Bribevel Log Data

    /// <summary>
    /// Has no payload; only the CheckAlive tag is sent.
    /// </summary>
    public class CheckAliveData : GameLogger.LogData
    {
        public CheckAliveData() : base(GameLogger.LogType.CheckAlive) { }
    }

    /// <summary>
    /// The login id is a string here, as it is in CheckPrevLoginData and LoginData.
    /// </summary>
    public class BribevelLoginData : GameLogger.LogData
    {
        public string vBribevelLoginId;
        public string vTag;
        public BribevelLoginData() : base(GameLogger.LogType.BribevelLogin) { }
    }

    /// <summary>
    /// Holds one finished play session: the start and log timestamps, the character played, height
    /// results, skill use counts, ranking, gold earned and resulting total, and how the play ended.
    /// </summary>
    public class RecordPlayData : GameLogger.LogData
    {
        public DateTime vLogTime;
        public DateTime vStartTime;
        public int vPlayCharacterCode;
        public int vRecordHeight;
        public int vBestHeight;
        public int vSkillACount;
        public int vSkillBCount;
        public int vTotalRanking;
        public int vRewardGold;
        public int vFinalGold;
        public PlayEndType vPlayEndType;
        public string vTag;
        public RecordPlayData() : base(GameLogger.LogType.RecordPlay) { }
    }

    /// <summary>
    /// Holds a single gold change; vChangeGold is the amount of the change and vGoldChangeType its
    /// cause, and there is no resulting-total field here.
    /// </summary>
    public class RecordGoldData : GameLogger.LogData
    {
        public DateTime vLogTime;
        public int vChangeGold;
        public GoldChangeType vGoldChangeType;
        public string vTag;

        public RecordGoldData() : base(GameLogger.LogType.RecordGold) { }
    }

    /// <summary>
    /// Holds a character change together with the gold spent or gained and the resulting total.
    /// Unlock details are kept separately in the spec number, the unlock type and an optional
    /// receipt string.
    /// </summary>
    public class RecordCharacterData : GameLogger.LogData
    {
        public DateTime vLogTime;

        public int vChangeCharacter;
        public CharacterChangeType vCharacterChangeType;
        public int vChangeGold;
        public int vFinalGold;

        public int vChangeCharacterSpecNo;
        public CharacterUnlockType vCharacterUnlockType;
        public string vReceipt;
        public string vTag;
        public RecordCharacterData() : base(GameLogger.LogType.RecordCharacter) { }
    }

    public class ChangeNicknameData : GameLogger.LogData
    {
        public string vNickname;
        public DateTime vLogTime;
        public string vTag;
        public ChangeNicknameData() : base(GameLogger.LogType.ChangeNickname) { }
    }

    public class InsuranceData : GameLogger.LogData
    {
        public int vRewardGold;
        public InsuranceData() : base(GameLogger.LogType.Insurance) { }
    }

    public class ChannelOpenData : GameLogger.LogData
    {
        public int vChannel;
        public ChannelOpenData() : base(GameLogger.LogType.ChannelOpen) { }
    }

    /// <summary>
    /// vType is a plain int here rather than an enum, so its allowed values are not enforced by
    /// this class.
    /// </summary>
    public class DailyRewardData : GameLogger.LogData
    {
        public int vDayCount;
        public int vType;
        public DailyRewardData() : base(GameLogger.LogType.DailyReward) { }
    }

    /// <summary>
    /// Unlike the other timestamped records, this one stores vLogLocalTime instead of vLogTime.
    /// </summary>
    public class CharacterUpgradeData : GameLogger.LogData
    {
        public int vUpgradeCharacter;
        public int vUpgradeType;
        public DateTime vLogLocalTime;
        public CharacterUpgradeData() : base(GameLogger.LogType.CharacterUpgrade) { }
    }

    /// <summary>
    /// Tagged RecordFaceBookFirstLogin even though the class name drops the Record prefix.
    /// </summary>
    public class FaceBookLoginData : GameLogger.LogData
    {
        public int vChangeGold;
        public DateTime vLogTime;
        public string vTag;
        public FaceBookLoginData() : base(GameLogger.LogType.RecordFaceBookFirstLogin) { }
    }

    /// <summary>
    /// Keeps the share time separate from the log time, along with a running share count and the
    /// gold granted.
    /// </summary>
    public class FaceBookFeedShareData : GameLogger.LogData
    {
        public int vChangeGold;
        public int vFeedShareCount;
        public DateTime vFeedShareTime;
        public DateTime vLogTime;
        public string vTag;

        public FaceBookFeedShareData() : base(GameLogger.LogType.RecordFaceBookFeedShare) { }
    }

    public class CheckPrevLoginData : GameLogger.LogData
    {
        public string vBribevelLoginId;
        public CheckPrevLoginData() : base(GameLogger.LogType.CheckPrevLogin) { }
    }

    /// <summary>
    /// Carries the platform identity used at login; vConflictId is a string, matching the one in
    /// AccountMappingData.
    /// </summary>
    public class LoginData : GameLogger.LogData
    {
        public string vBribevelLoginId;
        public int vAccountType;
        public string vPlatform;
        public string vCountry;
        public string vPlatformId;
        public string vPlatformNickname;
        public string vProfileImageURL;
        public string vConflictId;
        public long vTimeSpan;
        public LoginData() : base(GameLogger.LogType.Login) { }
    }

    /// <summary>
    /// Tagged UserInfo; the class name differs from the enum member.
    /// </summary>
    public class GameUserInfoData : GameLogger.LogData
    {
        public GameUserInfoData() : base(GameLogger.LogType.UserInfo) { }
    }

    /// <summary>
    /// Pairs the conflicting id with the chosen one, as a string each.
    /// </summary>
    public class AccountMappingData : GameLogger.LogData
    {
        public string vConflictId;
        public string vChoiceId;
        public AccountMappingData() : base(GameLogger.LogType.AccountMapping) { }
    }

    public class CharacterListData : GameLogger.LogData
    {
        public CharacterListData() : base(GameLogger.LogType.CharacterList) { }
    }

    /// <summary>
    /// The list is not created by the constructor, so it is null until a caller assigns one.
    /// </summary>
    public class FriendListData : GameLogger.LogData
    {
        public List<string> vPlatformFriends;
        public FriendListData() : base(GameLogger.LogType.FriendList) { }
    }

    public class RequestFriendData : GameLogger.LogData
    {
        public string vOtherID;
        public string vRelationStatus;
        public RequestFriendData() : base(GameLogger.LogType.RequestFriend) { }
    }

    public class ShowMeTheMoney : GameLogger.LogData
    {
        public ShowMeTheMoney() : base(GameLogger.LogType.ShowMeTheMoney) { }
    }

    public class FreeChargeListData : GameLogger.LogData
    {
        public FreeChargeListData() : base(GameLogger.LogType.FreeChargeList) { }
    }

    /// <summary>
    /// Stores the reward kind as a plain int and the amount as vDeltaValue.
    /// </summary>
    public class GetFreeChargeReward : GameLogger.LogData
    {
        public int vType;
        public int vDeltaValue;
        public GetFreeChargeReward() : base(GameLogger.LogType.GetFreeChargeReward) { }
    }

    public class OfferWallReward : GameLogger.LogData
    {
        public OfferWallReward() : base(GameLogger.LogType.OfferWallReward) { }
    }

    public class GiftList : GameLogger.LogData
    {
        public GiftList() : base(GameLogger.LogType.GiftList) { }
    }

    /// <summary>
    /// vGsn selects one gift, whereas GetAllGift carries no payload.
    /// </summary>
    public class GetGift : GameLogger.LogData
    {
        public int vGsn;
        public GetGift() : base(GameLogger.LogType.GetGift) { }
    }

    public class GetAllGift : GameLogger.LogData
    {
        public GetAllGift() : base(GameLogger.LogType.GetAllGift) { }
    }

    public class QuestListData : GameLogger.LogData
    {
        public QuestListData() : base(GameLogger.LogType.QuestList) { }
    }

    /// <summary>
    /// The list is not created by the constructor, so a caller must assign it before use.
    /// </summary>
    public class GetQuestRewardData : GameLogger.LogData
    {
        public List<int> vQuestIds;
        public GetQuestRewardData() : base(GameLogger.LogType.GetQuestReward) { }
    }

    public class AccessoryList : GameLogger.LogData
    {
        public AccessoryList() : base(GameLogger.LogType.AccessoryList) { }
    }

    public class AccGacha : GameLogger.LogData
    {
        public AccGacha() : base(GameLogger.LogType.AccGacha) { }
    }

    public class CharAccessory : GameLogger.LogData
    {
        public CharAccessory() : base(GameLogger.LogType.CharAccessory) { }
    }

    public class AccDismantle : GameLogger.LogData
    {
        public AccDismantle() : base(GameLogger.LogType.AccDismantle) { }
    }

    public class AccCraft : GameLogger.LogData
    {
        public AccCraft() : base(GameLogger.LogType.AccCraft) { }
    }

    public class GetBoxRewardList : GameLogger.LogData
    {
        public GetBoxRewardList() : base(GameLogger.LogType.GetBoxRewardList) { }
    }

    /// <summary>
    /// This record, GetBoxReward, GetImmediatelyBoxReward, ReqOneMoreBoxReward and
    /// TreasureBoxWatchAd each carry only an int vLineID.
    /// </summary>
    public class ReqStartBoxReward : GameLogger.LogData
    {
        public int vLineID;
        public ReqStartBoxReward() : base(GameLogger.LogType.ReqStartBoxReward) { }
    }

    public class GetBoxReward : GameLogger.LogData
    {
        public int vLineID;
        public GetBoxReward() : base(GameLogger.LogType.GetBoxReward) { }
    }

    public class GetImmediatelyBoxReward : GameLogger.LogData
    {
        public int vLineID;
        public GetImmediatelyBoxReward() : base(GameLogger.LogType.GetImmediatelyBoxReward) { }
    }

    public class ReqOneMoreBoxReward : GameLogger.LogData
    {
        public int vLineID;
        public ReqOneMoreBoxReward() : base(GameLogger.LogType.ReqOneMoreBoxReward) { }
    }

    /// <summary>
    /// Tagged ShopItemList; the class name adds a Req prefix that the enum member lacks.
    /// </summary>
    public class ReqShopItemList : GameLogger.LogData
    {
        public ReqShopItemList() : base(GameLogger.LogType.ShopItemList) { }
    }

    /// <summary>
    /// Holds the category, type, index, count and price of one shop purchase, each as a plain int.
    /// </summary>
    public class ReqBuyShopItem : GameLogger.LogData
    {
        public int vShopCategory;
        public int vItemType;
        public int vItemIndex;
        public int vItemKind1Count;
        public int vPrice;

        public ReqBuyShopItem() : base(GameLogger.LogType.BuyShopItem) { }
    }

    /// <summary>
    /// Tagged BuyDRAREBEXInApp and holds the in-app info as one opaque string.
    /// </summary>
    public class ReqBuyDRAREBEXInApp : GameLogger.LogData
    {
        public string vInAppInfo;
        public ReqBuyDRAREBEXInApp() : base(GameLogger.LogType.BuyDRAREBEXInApp) { }
    }

    public class ReqRetryDRAREBEXInApp : GameLogger.LogData
    {
        /// <summary>
        /// Holds several in-app entries, where ReqBuyDRAREBEXInApp holds a single string.
        /// </summary>
        public List<string> vInAppInfos;
        /// <summary>
        /// The list starts out null; the constructor only sets the tag.
        /// </summary>
        public ReqRetryDRAREBEXInApp() : base(GameLogger.LogType.RetryDRAREBEXInApp) { }
    }

    /// <summary>
    /// NewLogDataInstance has no case for LogType.Maintenance, so this type is obtained only by
    /// constructing it directly.
    /// </summary>
    public class ReqMaintenance : GameLogger.LogData
    {
        public ReqMaintenance() : base(GameLogger.LogType.Maintenance) { }
    }

    public class TutorialList : GameLogger.LogData
    {
        public TutorialList() : base(GameLogger.LogType.TutorialList) { }
    }

    public class CompleteTutorialID : GameLogger.LogData
    {
        public CompleteTutorialID() : base(GameLogger.LogType.CompleteTutorialID) { }
    }

    public class RefillTutorialGold : GameLogger.LogData
    {
        public RefillTutorialGold() : base(GameLogger.LogType.RefillTutorialGold) { }
    }

    public class TutorialMatchResult : GameLogger.LogData
    {
        public TutorialMatchResult() : base(GameLogger.LogType.TutorialMatchResult) { }
    }

    /// <summary>
    /// The only ad-watch record with a payload; FreebieBoxWatchAd carries none.
    /// </summary>
    public class TreasureBoxWatchAd : GameLogger.LogData
    {
        public int vLineID;
        public TreasureBoxWatchAd() : base(GameLogger.LogType.TreasureBoxWatchAd) { }
    }

    public class FreebieBoxWatchAd : GameLogger.LogData
    {
        public FreebieBoxWatchAd() : base(GameLogger.LogType.FreebieBoxWatchAd) { }
    }

    /// <summary>
    /// Has no payload; only the UnRegist tag is sent.
    /// </summary>
    public class UnRegist : GameLogger.LogData
    {
        public UnRegist() : base(GameLogger.LogType.UnRegist) { }
    }

    /// <summary>
    /// Has no payload; only the LobbyNotice tag is sent.
    /// </summary>
    public class LobbyNotice : GameLogger.LogData
    {
        public LobbyNotice() : base(GameLogger.LogType.LobbyNotice) { }
    }
#endregion
}

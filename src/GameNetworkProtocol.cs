/*
 * Names the outcomes and reasons exchanged with the game server. Integer error codes are grouped
 * by feature into separate numeric bands. Enums label how a play ended and why a character or gold
 * amount changed. A callback delegate hands a handler an int error, which these constants name,
 * together with an untyped result object. Nothing here holds state or runs code, so no call order
 * applies.
 */
using UnityEngine;

public class GameNetworkProtocol{

    //Error Code
    public const int cERROR_SUCCESS = 0;
    /// <summary>
    /// 999999 is larger than every ERRCODE value, the highest being 100003, so it cannot be
    /// mistaken for any code in that table.
    /// </summary>
    public const int cERROR_NOSERVER = 999999;
    /// <summary>
    /// Each feature owns its own numeric band, such as 600s for characters and 3000s for
    /// accessories. Keep every value unique across all bands, because a handler that compares
    /// pError against two equal constants could not tell them apart.
    /// </summary>
    public class ERRCODE
    {
        //global
        public const int SESSION_EXPIRED = 3;
        public const int LATE_RESPONSE = 6;
        public const int INVALID_HTTP_SEQ = 7;
        public const int SESSION_DUPLICATED = 8;

        //pvpUser
        public const int CANNOT_INSERT_PVP_PLAY_LOG = 401;
        /// <summary>
        /// This group mostly uses 500 to 510, but the play-log code above it is 401, so 401 is also
        /// taken outside that range.
        /// </summary>
        public const int CANNOT_CREATE_PVP_USER = 500;
        public const int CANNOT_FIND_PVP_USER = 501;
        public const int CANNOT_UPDATE_PVP_USER_GOLD = 502;
        public const int CANNOT_UPDATE_PVP_USER_DIAMOND = 503;
        public const int CANNOT_UPDATE_PVP_USER_LOGIN_INFO = 504;
        public const int CANNOT_UPDATE_PVP_USER_NICKNAME = 505;
        public const int NOT_ENOUGH_GOLD = 506;
        public const int NOT_ENOUGH_DIAMOND = 507;
        public const int CANNOT_FIND_PVP_USER_PLAY_STATS = 508;
        public const int CANNOT_UPDATE_PVP_USER_PLAY_STATS = 509;
        public const int CANNOT_UPDATE_DAILY_QUEST = 510;

        //pvpCharacter
        public const int CANNOT_CREATE_PVP_CHARACTER = 601;
        public const int CANNOT_FIND_PVP_CHARACTER = 602;
        public const int CANNOT_UPDATE_CHARACTER_FACTOR = 603;
        public const int MAX_UPGRADE_CHARACTER = 604;

        //pvpFriend
        public const int CANNOT_CREATE_PVP_FRIEND = 701;
        public const int CANNOT_FIND_PVP_FRIEND = 702;
        public const int CANNOT_UPDATE_PVP_FRIEND_STATUS = 703;
        public const int CANNOT_UPDATE_PVP_FRIEND_RECORD = 704;
        public const int CANNOT_DELETE_PVP_FRIEND = 705;

        //pvpFreeCharge
        public const int CANNOT_CREATE_PVP_FREE_CHARGE_INFO = 800;
        public const int INVALID_PVP_FREE_CHARGE_TYPE = 801;
        public const int DUPLICATE_PVP_FREE_CHARGE_LOGIN_REWARD = 802;
        public const int CANNOT_UPDATE_PVP_USER_FREE_CHARGE_DATE = 803;        
        public const int INVALID_PVP_USER_FREE_CHARGE_DATE = 804;

        /// <summary>
        /// Although it is listed with the free-charge codes, 8005 falls inside the shop band
        /// between 8004 and 8006, so new shop codes must skip it.
        /// </summary>
        public const int EXPIRE_ITEM_TIME = 8005;

        //pvpGift
        public const int CANNOT_CREATE_PVP_GIFT = 900;
        public const int CANNOT_FIND_PVP_GIFT = 901;
        public const int INVALID_USE_PVP_GIFT = 902;
        public const int CANNOT_UPDATE_PVP_GIFT = 903;        
        public const int CANNOT_USE_PVP_GIFT = 904;
        public const int CANNOT_USE_PVP_GET_ALL_GIFT = 905;

        //InsertLog
        public const int CANNOT_INSERT_LOGIN_LOG = 1001;
        public const int CANNOT_INSERT_PLAY_LOG = 1002;
        public const int CANNOT_INSERT_GOLD_LOG = 1003;
        public const int CANNOT_INSERT_CHAR_LOG = 1004;
        public const int CANNOT_INSERT_CHAR_UPGRADE_LOG = 1005;
        public const int CANNOT_INSERT_DIAMOND_LOG = 1006;
        public const int CANNOT_INSERT_NICKNAME_LOG = 1010;

        //Quest
        public const int CANNOT_CREATE_QUEST = 1101;
        public const int CANNOT_FIND_QUEST = 1102;
        public const int CANNOT_UPDATE_QUEST = 1103;

        //botPlay
        public const int CANNOT_CREATE_BOT_PLAY = 2001;
        public const int CANNOT_FIND_BOT_PLAY = 2002;
        public const int CANNOT_FIND_BOT_INFO = 2003;

        //AccessoryCharacter
        public const int CANNOT_FIND_ACC = 3001;
        public const int CANNOT_CREATE_ACC = 3002;
        public const int CANNOT_UPDATE_ACC = 3003;
        public const int CANNOT_INVALID_ACC = 3004;
        public const int CANNOT_EQUIP_INVALID_PARTS = 3005;
        public const int CANNOT_EQUIP_OTHER_USING = 3006;
        public const int CANNOT_INVALID_ACC_GACHA = 3007;
        public const int CANNOT_EQUIP_LOW_CHAR_UPGRADE = 3008;

        //Box Reward
        public const int CANNOT_CREATE_BOX_REWARD = 4001;
        public const int CANNOT_FIND_BOX_REWARD = 4002;
        public const int CANNOT_UPDATE_BOX_REWARD = 4003;
        public const int CANNOT_START_BOX_REWARD_COOLTIME = 4004;
        public const int INVALID_BOX_REWARD_COOLTIME = 4005;
        public const int INVALID_BOX_REWARD_IDX = 4006;

        //ShopItem
        public const int CANNOT_CREATE_SHOP_ITEM = 8001;
        public const int CANNOT_FIND_SHOP_ITEM = 8002;
        public const int CANNOT_UPDATE_SHOP_ITEM = 8003;
        public const int CANNOT_BUY_FREE_GOLD = 8004;

        public const int LIMIT_BUY_COUNT = 8006;

        public const int CANNOT_BUY_IN_APP = 8007;
        public const int DUPLICATED_BUY_IN_APP = 8008;

        //pvpdailyreset
        public const int CANNOT_CREATE_DAILY_RESET = 9001;
        public const int CANNOT_FIND_DAILY_RESET = 9002;
        public const int CANNOT_UPDATE_DAILY_RESET = 9003;
 
        //protocol
        public const int INVALID_USERINFO = 100001;
        /// <summary>
        /// Protocol-level codes begin at 100001, above every feature band and still below
        /// cERROR_NOSERVER.
        /// </summary>
        public const int INVALID_PMANGID = 100003;

    }

    /// <summary>
    /// Only the first member is given a value and the rest count up from it, so Quit is 1.
    /// Inserting or reordering members changes the integers of every member after the change.
    /// </summary>
    public enum PlayEndType
    {
        GameOver = 0,
        Quit,
    }

    public enum CharacterChangeType
    { 
        Unlock = 0, 
        EventGift,
    }

    public enum CharacterUnlockType
    { 
        Gold = 0, 
        IAB, 
    }

    public enum CharactetUpgradeType
    { 
        Gold = 0, 
        Diamond, 
    }

    /// <summary>
    /// Values run from PlayReward at 0 to PVPQuest at 13 in declaration order. Adding new reasons
    /// at the end keeps the existing numbers; inserting one earlier would shift PVPQuest to 14.
    /// </summary>
    public enum GoldChangeType
    { 
        PlayReward = 0,     //보상 대전 종료시 보상
        EventGift,          //이벤트 보상이나 티켓 보상
        CharacterUnlock,    //캐릭터 언락
        Shop,               //상점에서 구매
        GradeUpReward,      //캐릭터 그레이드 상승 보상
        OfferWallReward,    //오퍼월 보상
        StageRewardedVideoReward,		//인게임 스테이지 보상 비디오
        ShopRewardedVideoReward,    //메인 진입후 상점값 변경 이벤트 타임
		AppEvaluationReward,			//앱 평가 보상
        FaceBookFirstLogin,         //페이스북에서 게스트로 첫 로그인
        FaceBookFeedShare,          //페이스북에서 최초 게스트로 첫 로그인 후 5판 플레이 조건을 채우고 피드 공유 시도 시 지급 보상 (플래그 = -11002)
        FaceBookAppInvite,          //페이스북에서 앱 초대 카드에서 초대를 수락하고 로그인 성공 시 지급 보상(플래그 = -11003)
		PVPReward,			//PVP 보상
        PVPQuest            //PVP 퀘스트
    }

    //network delegate
    public delegate void OnResponseDelegate(int pError, object pResult);
}

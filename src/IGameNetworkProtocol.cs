/*
 * Declares the client's server contract: setting up, connecting and disconnecting the network,
 * then requests for login, friends, user data, rewards, gifts, quests, accessories, shop
 * purchases, tutorials, account mapping and nickname. Every Request_ method returns void and takes
 * a GameNetworkProtocol.OnResponseDelegate as its last parameter, so a caller gets each result
 * only through that callback. aIsConnected exposes the link state as a plain flag.
 */
using System.Collections.Generic;

public interface IGameNetworkProtocol
{
    bool aIsConnected { get; }

    //네트워크 초기화
    void InitNetwork ();
    void SetServerStatus (bool pIsServerOnline);
    /// <summary>
    /// Connecting takes two strings as given, pUsnText and pTag, and returns nothing, so success is
    /// read from aIsConnected.
    /// </summary>
    void ConnectNetwork (string pUsnText, string pTag);
    void DisconnectNetwork ();


    // 로그인 응답 성공 후 호출 //유저정보 재요청 패킷들
    void Request_Check_PrevLogin (string pBribevelLoginId, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_Check_Alive (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    /// <summary>
    /// Login sends the login id, an int account type, platform name and id, nickname, profile image
    /// URL, country and a conflict id; Request_AccountMapping takes the same conflict id together
    /// with a chosen id.
    /// </summary>
    void Request_Login (string pBribevelLoginId, int pAccountType, string pPlatform, string pPlatformId, string pPlatformNickname, string pProfileImageURL, string pCountry, string pConflictId, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    /// <summary>
    /// Sends the platform's friend ids as strings, the same list type IGamePlatformProtocol exposes
    /// through aFriends.
    /// </summary>
    void Request_FriendList (List<string> pPlatformFriendList, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    void Request_CharacterList (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_UserInfo (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_FreeChargeRewardList (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    /// <summary>
    /// Reward type and delta are both ints; Request_FreeChargeRewardList is the matching list
    /// request.
    /// </summary>
    void Request_GetFreeChargeReward (int pFreeRewardType, int pDeltaValue, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    // 선물 팝업 노티 갯수
    void Request_GetGiftCount (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    // 선물 리스트
    void Request_GiftList (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    /// <summary>
    /// Claims one gift by its gsn, while the two requests above fetch the list and the count.
    /// </summary>
    void Request_GetGift (int gsn, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    void Request_QuestList (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    void Request_Offerwall_Reward (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_GetBoxRewardList (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_ShowMeTheMoney (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    void Request_AccessoryList (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_AccGacha (int pGachaIndex, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    /// <summary>
    /// Equips by character number, accessory serial string and parts slot; dismantling below takes
    /// several serials in one request.
    /// </summary>
    void Request_CharAccessory (int pCharNumber, string pAccSerial, int pParts, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_AccDismantle (List<string> pAccSerials, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_AccCraft (int pAccId, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    void Request_ShopItemList (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    /// <summary>
    /// Category, item type, index, kind count and price are all ints, with the price supplied by
    /// the caller.
    /// </summary>
    void Request_BuyShopItem (int pShopCategory, int pItemType, int pItemIndex, int pItemKind1Count, int pPrice, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_BuyDRAREBEXInApp (string pInAppInfo, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    /// <summary>
    /// Takes a list of in-app info strings, while Request_BuyDRAREBEXInApp takes a single one.
    /// </summary>
    void Request_RetryDRAREBEXInApp (List<string> pInAppInfos, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    void Request_TutorialList (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    /// <summary>
    /// The tutorial id is an int, so an enum value such as TUTORIAL_ID needs a cast to be passed.
    /// </summary>
    void Request_CompleteTutorialID (int pTutorialID, int pSelectCharID, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_RefillTutorialGold (GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    /// <summary>
    /// The match result goes out as the int pWin rather than a bool.
    /// </summary>
    void Request_UpdateTutorialMatchResult (int pTutorialID, int pWin, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    void Request_AccountMapping (string pConflictId, string pChoiceId, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    void Request_SetNickname (string pNickname, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    //보험 요청
    void Request_Insurance (int pRewardGold, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    //채널 개방 요청
    void Request_ChannelOpen (int pChannel, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    /// <summary>
    /// Both the reward type and the day count are sent as ints.
    /// </summary>
    void Request_ReceiveDailyReward (int pType, int pDayCount, GameNetworkProtocol.OnResponseDelegate pResponseDelegate);

    void Request_UnRegist(GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
    void Request_LobbyNotice(GameNetworkProtocol.OnResponseDelegate pResponseDelegate);
}

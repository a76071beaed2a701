/*
 * Sends game-server HTTP requests one at a time through a locked queue and routes each reply back
 * to its caller. Each public Request_ method fills a GameLogger data object, wraps it in an
 * HttpPacket with the caller's response delegate and a callback that builds the WWWForm, and
 * passes it to _EnQueue. The _SendPacket coroutine, started in Start, dequeues a packet, runs its
 * callback with a delegate from _BindHttpConnectorDelegate, and waits until that delegate sets
 * vIsSendComplete. The delegate keeps mIsServerOnline current, reads "errcode", and sends the
 * caller's delegate the result. Codes 3, 6 and 7, and transport failures, instead clear the queue,
 * restart loading or hand a retry queue to NetworkStatus, which can resubmit it through
 * RetryRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using LibShare;

public class GameHttpNetwork : MonoBehaviour, IGameNetworkProtocol
{
    /// <summary>
    /// Server targets resolved by _GetServerUrl. The two local entries use the inspector URLs
    /// below. The others read GameConfig, and PVPReview is derived from the develop URL.
    /// </summary>
    public enum ConnectionServer
    {
        PVPLocalDev,
        PVPLocal,
        PVPDevelop,
        PVPLive,
        PVPReview
    }

    /// <summary>
    /// Supplies the account id and session id that _NewWWWForm adds to most requests, and
    /// RestartLoading for error codes 3, 6 and 7.
    /// </summary>
    public GameManager vManager;
    /// <summary>
    /// Read only by _GetServerUrl, so a change made at runtime takes effect only through
    /// ChangeConnectionServer.
    /// </summary>
    public ConnectionServer vConnectionServer = ConnectionServer.PVPDevelop;
    public string vLocalDevServerUrl = "http://10.30.168.57:38400/";
    public string vLocalServerUrl = "http://127.0.0.1:38400/";

    /// <summary>
    /// Runs every request. Its aUrl is set in Awake and ChangeConnectionServer, and Request_Login
    /// resets its aHttpSeq.
    /// </summary>
    public HttpConnector vHttpConnector;

    /// <summary>
    /// Set true by any response without a transport error and by SetServerStatus, and set false by
    /// transport failures and logout. Request_Login does nothing while it is false.
    /// </summary>
    private bool mIsServerOnline = false;
    private Coroutine mConnectNetworkCoroutine = null;
    /// <summary>
    /// Pending packets in send order. Enqueue, dequeue and clear go through mLogQueueLock, so
    /// requests may be added while _SendPacket drains the queue.
    /// </summary>
    private Queue<HttpPacket> mLogQueue = new Queue<HttpPacket>();
    private readonly object mLogQueueLock = new object();
    /// <summary>
    /// Cached lazily by _EnableLoadingCircle. The loading circle and retry popup do nothing until
    /// it has been found.
    /// </summary>
    private NetworkStatus mNetworkStatus;

    /// <summary>
    /// _EnQueue compares each incoming packet's log data with this packet's and drops equal ones.
    /// In the code shown it is only assigned null, in Awake.
    /// </summary>
    public HttpPacket aLastEnQueuePacket
    {
        get;
        private set;
    }

    /// <summary>
    /// The URL must be set on the connector before Start lets _SendPacket dispatch anything.
    /// Missing references are logged, and then the connector is used anyway.
    /// </summary>
    void Awake()
    {
        if(vManager == null)
        {
            Logger.LogError("vManager is empty - " + (this),false);
        }
        
        if( vHttpConnector == null)
        {
            Logger.LogError("vHttpConnector is empty - " + (this),false);
        }

        vHttpConnector.aUrl = _GetServerUrl();
        aLastEnQueuePacket = null;
    }

    /// <summary>
    /// Starts the single dispatch loop. All queued packets go through it, so only one request is in
    /// flight at a time.
    /// </summary>
    void Start()
    {
        StartCoroutine(_SendPacket());
    }

    /// <summary>
    /// Sends a logout only if the last known state is online. DisconnectNetwork repeats that check
    /// before _DisconnectNetwork.
    /// </summary>
    void OnApplicationQuit()
    {
        if(aIsConnected == true)
        {
            DisconnectNetwork();    
        }
    }


    #region IGameNetwork Method
    /// <summary>
    /// Formats an error for display. For example, code 5 with message "x" gives "ERR : CODE : 5",
    /// two line breaks, then " x".
    /// </summary>
    public string GetERRMessage(int pErr, string pMessage)
    {
        return "ERR : CODE : " + pErr + "\n\n " + pMessage;
    }

    /// <summary>
    /// Resets only the online flag and the coroutine handle. Packets already queued stay queued and
    /// will still be sent.
    /// </summary>
    public void InitNetwork()
    {
        mIsServerOnline = false;
        mConnectNetworkCoroutine = null;
    }
    /// <summary>
    /// Re-resolves the URL the same way Awake does, so requests dispatched after this call use the
    /// newly chosen server.
    /// </summary>
    public void ChangeConnectionServer(ConnectionServer pServer)
    {
        vConnectionServer = pServer;
        
        vHttpConnector.aUrl = _GetServerUrl();
        
    }
    /// <summary>
    /// Returns at once when already online. Apart from that check the body does nothing.
    /// </summary>
    public void ConnectNetwork(string pUsnText,string pTag)
    {
        if(aIsConnected == true)
        {
            return;
        }
    }
    /// <summary>
    /// Guarded by aIsConnected so that no logout request is sent when the client already believes
    /// it is offline.
    /// </summary>
    public void DisconnectNetwork()
    {
        if(aIsConnected == false)
        {
            return;
        }

        _DisconnectNetwork();
    }
    /// <summary>
    /// Moves every packet from pQueue back into the main queue in order, for example the queue the
    /// retry popup received. Each packet passes the duplicate check in _EnQueue. The loop ends when
    /// pQueue is empty, and an empty queue adds nothing.
    /// </summary>
    public void RetryRequest(Queue<HttpPacket> pQueue)
    {
        while(true)
        {
            if(pQueue.Count>0)
            {
                HttpPacket lHttpPacket = pQueue.Dequeue();
                _EnQueue(lHttpPacket);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Reports only the cached flag, which changes with each response. No request is made to check
    /// it.
    /// </summary>
    public bool aIsConnected
    {
        get
        {
            return mIsServerOnline;
        }
    }

    #endregion
    /// <summary>
    /// Lets outside code mark the server online or offline. This gates Request_Login and affects
    /// DisconnectNetwork and OnApplicationQuit.
    /// </summary>
    public void SetServerStatus(bool pIsServerOnline)
    {
        mIsServerOnline = pIsServerOnline;
    }

    /// <summary>
    /// Sent with an empty form, so it needs no session. When it succeeds, the response handler sets
    /// mIsServerOnline true, and Request_Login requires that.
    /// </summary>
    public void Request_Check_Alive(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.CheckAlive), pResponseDelegate,_Request_Check_Alive));
    }

    /// <summary>
    /// The id is stored on lLogData, and the send callback below captures and reads it. The packet
    /// itself is given a separate, newly created CheckPrevLogin instance.
    /// </summary>
    public void Request_Check_PrevLogin(string pBribevelLoginId, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.CheckPrevLoginData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.CheckPrevLogin)) as GameLogger.CheckPrevLoginData;
        lLogData.vBribevelLoginId = pBribevelLoginId;

        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.CheckPrevLogin), pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            // Sends the device id and login id without _NewWWWForm, because no session exists yet
            // at this stage.
            string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;

            WWWForm lWwwForm = new WWWForm();
            lWwwForm.AddField("udid", deviceUniqueIdentifier);
            lWwwForm.AddField("id", lLogData.vBribevelLoginId);
            
            StartCoroutine(vHttpConnector.Request(lWwwForm, "checkprevlogin", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// The callback reads the ids back from the packet's vLogData, the same AccountMappingData
    /// object filled above, at the time the packet is dispatched.
    /// </summary>
    public void Request_AccountMapping(string pConflictId, string pChoiceId, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.AccountMappingData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.AccountMapping)) as GameLogger.AccountMappingData;
        lLogData.vConflictId = pConflictId;
        lLogData.vChoiceId = pChoiceId;


        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            GameLogger.AccountMappingData lData = pHttpPacket.vLogData as GameLogger.AccountMappingData;
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("conflict_id", lData.vConflictId);
            lWwwForm.AddField("choice_id", lData.vChoiceId);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "accountMapping", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// Posts only the id and session fields to "unRegist". The packet carries a CharacterList log
    /// type.
    /// </summary>
    public void Request_UnRegist(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {

        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.CharacterList), pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();

            StartCoroutine(vHttpConnector.Request(lWwwForm, "unRegist", pOnResponseDelegate));
        }));
    }

    /// <summary>
    /// All login fields are captured into LoginData at call time. The UTC offset is stored in
    /// minutes, so a UTC+9 zone gives 540. The form itself is built later in _Request_Login.
    /// </summary>
    public void Request_Login(string pBribevelLoginId, int pAccountType, string pPlatform, string pPlatformId, string pPlatformNickname, string pProfileImageURL,string pCountry, string pConfilictId, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.LoginData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.Login)) as GameLogger.LoginData;
        lLogData.vBribevelLoginId = pBribevelLoginId;
        lLogData.vAccountType = pAccountType;
        lLogData.vPlatform = pPlatform;
        lLogData.vCountry = pCountry;
        lLogData.vPlatformId = pPlatformId;
        lLogData.vPlatformNickname = pPlatformNickname;
        lLogData.vProfileImageURL = pProfileImageURL;
        lLogData.vConflictId = pConfilictId;
        lLogData.vTimeSpan = (long)TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).TotalMinutes;

        // Nothing is queued and the caller's delegate is never invoked while the server is marked
        // offline. A successful response or SetServerStatus(true) has to come first.
        if (mIsServerOnline == false)
        {
            return;    
        }

        // Resets the connector's sequence counter before the login packet is queued, so the login
        // starts a new sequence.
        vHttpConnector.aHttpSeq = 0;
        _EnQueue(new HttpPacket(lLogData, pResponseDelegate,_Request_Login));

    }

    /// <summary>
    /// The friend list is kept as a List and turned into one JSON string only when
    /// _Request_FriendList builds the form.
    /// </summary>
    public void Request_FriendList(List<string> pPlatformFriends, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.FriendListData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.FriendList)) as GameLogger.FriendListData;
        lLogData.vPlatformFriends = pPlatformFriends;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, _Request_FriendList));
    }

    public void Request_RequestFriend(string pOtherID, string pRelationStatus, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.RequestFriendData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.RequestFriend)) as GameLogger.RequestFriendData;
        lLogData.vOtherID = pOtherID;
        lLogData.vRelationStatus = pRelationStatus;


        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, _Request_RequestFriend));
    }

    /// <summary>
    /// Requests that use a named private sender, like this one, have their form built in the "work"
    /// region below. The others build theirs in an inline lambda.
    /// </summary>
    public void Request_CharacterList(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.CharacterList), pResponseDelegate,_Request_CharacterList));
    }

    public void Request_QuestList(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.QuestList), pResponseDelegate,_Request_QuestList));
    }

    public void Request_UserInfo(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.UserInfo), pResponseDelegate, _Request_UserInfo));
    }

    /// <summary>
    /// The inline lambda reads the nickname from the captured lLogData when the packet is
    /// dispatched, not when this method is called.
    /// </summary>
    public void Request_SetNickname(string pNickname, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.ChangeNicknameData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.ChangeNickname)) as GameLogger.ChangeNicknameData;
        lLogData.vNickname = pNickname;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("nickname", lLogData.vNickname);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "changenickname", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// Sends the reward gold as the integer field "insurance" to "getInsurance".
    /// </summary>
    public void Request_Insurance(int pRewardGold, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.InsuranceData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.Insurance)) as GameLogger.InsuranceData;
        lLogData.vRewardGold = pRewardGold;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("insurance", lLogData.vRewardGold);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "getInsurance", pOnResponseDelegate));


        }));
    }

    public void Request_ChannelOpen(int pChannel, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.ChannelOpenData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.ChannelOpen)) as GameLogger.ChannelOpenData;
        lLogData.vChannel = pChannel;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("channel", lLogData.vChannel);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "getChannelOpenReward", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// Both values are copied into DailyRewardData here and written to the form as "type" and
    /// "day_count" when the packet is sent.
    /// </summary>
    public void Request_ReceiveDailyReward(int pType, int pDayCount, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.DailyRewardData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.DailyReward)) as GameLogger.DailyRewardData;
        lLogData.vType = pType;
        lLogData.vDayCount = pDayCount;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("type", lLogData.vType);
            lWwwForm.AddField("day_count", lLogData.vDayCount);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "receiveDailyReward", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// The enum is stored as its int value, and the local time is captured now. The reported
    /// upgrade time therefore does not move if the packet waits in the queue or is retried.
    /// </summary>
    public void Request_CharacterUpgrade(int pUpgradeCharacter, GameNetworkProtocol.CharactetUpgradeType pUpgradeType, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.CharacterUpgradeData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.CharacterUpgrade)) as GameLogger.CharacterUpgradeData;
        lLogData.vUpgradeCharacter = pUpgradeCharacter;
        lLogData.vUpgradeType = (int)pUpgradeType;
        lLogData.vLogLocalTime = DateTime.Now;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, _Request_CharacterUpgrade));
    }

    /// <summary>
    /// This request and Request_AddGift both create ShowMeTheMoney log data. They differ only in
    /// the endpoint their sender posts to.
    /// </summary>
    public void Request_ShowMeTheMoney(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.ShowMeTheMoney), pResponseDelegate, _Request_ShowMeTheMoney));
    }

    public void Request_AddGift(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.ShowMeTheMoney), pResponseDelegate, _Request_AddGift));
    }

    public void Request_FreeChargeRewardList(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.FreeChargeList), pResponseDelegate, _Request_FreeChargeRewardList));
    }

    /// <summary>
    /// Type and delta are kept on the log data and sent as "free_reward_type" and "delta_value" by
    /// _Request_GetFreeChargeReward.
    /// </summary>
    public void Request_GetFreeChargeReward(int pFreeRewardType, int pDeltaValue, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.GetFreeChargeReward lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.GetFreeChargeReward)) as GameLogger.GetFreeChargeReward;
        lLogData.vType = pFreeRewardType;
        lLogData.vDeltaValue = pDeltaValue;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, _Request_GetFreeChargeReward));
    }

    /// <summary>
    /// Both gift requests below create GiftList log data. The count request and the list request
    /// differ by endpoint.
    /// </summary>
    public void Request_GetGiftCount(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.GiftList), pResponseDelegate, _Request_GetGiftCount));
    }

    public void Request_GiftList(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.GiftList), pResponseDelegate, _Request_GiftList));
    }

    /// <summary>
    /// The gift serial is stored on the log data and posted as "gsn" by _Request_GetGift.
    /// </summary>
    public void Request_GetGift(int gsn, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.GetGift lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.GetGift)) as GameLogger.GetGift;
        lLogData.vGsn = gsn;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, _Request_GetGift));
    }

    public void Request_GetAllGift(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.GetAllGift), pResponseDelegate, _Request_GetAllGift));
    }

    public void Request_Offerwall_Reward(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.OfferWallReward), pResponseDelegate, _Request_Offerwall_Reward));
    }

    /// <summary>
    /// The quest ids are serialized to a single JSON string field "quests" at send time by
    /// _Request_GetQuestReward.
    /// </summary>
    public void Request_GetQuestReward(List<int> pQuestIDs, GameNetworkProtocol.OnResponseDelegate pResponseDelegate) {
        GameLogger.GetQuestRewardData lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.GetQuestReward)) as GameLogger.GetQuestRewardData;
        lLogData.vQuestIds = pQuestIDs;
        
        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, _Request_GetQuestReward));
    }

    /// <summary>
    /// Sends only the session fields. The accessory requests below capture their method parameters
    /// directly in the lambda rather than reading them from log data.
    /// </summary>
    public void Request_AccessoryList(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.AccessoryList), pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            StartCoroutine(vHttpConnector.Request(lWwwForm, "acclist", pOnResponseDelegate));

        }));
    }

    /// <summary>
    /// The gacha index goes straight from the captured parameter into the form. The AccGacha log
    /// data carries no values.
    /// </summary>
    public void Request_AccGacha(int pGachaIndex, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.AccGacha), pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("gacha_index", pGachaIndex);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "accGacha", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// Posts character number, accessory serial and part as "char_number", "acc_sn" and "parts".
    /// </summary>
    public void Request_CharAccessory(int pCharNumber, string pAccSerial, int pParts, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.CharAccessory), pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("char_number", pCharNumber);
            lWwwForm.AddField("acc_sn", pAccSerial);
            lWwwForm.AddField("parts", pParts);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "charAcc", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// The whole serial list is sent as one JSON string field, "acc_sn_list". For example, two
    /// serials become a two-element JSON array.
    /// </summary>
    public void Request_AccDismantle(List<string> pAccSerials, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.AccDismantle), pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("acc_sn_list",LibShare.Json.Serialize(pAccSerials));
            StartCoroutine(vHttpConnector.Request(lWwwForm, "accDismantleMulti", pOnResponseDelegate));


        }));
    }

    public void Request_AccCraft(int pAccId, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.AccCraft), pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("acc_id", pAccId);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "accCraft", pOnResponseDelegate));


        }));
    }

    public void Request_GetBoxRewardList(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.GetBoxRewardList), pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            StartCoroutine(vHttpConnector.Request(lWwwForm, "getboxrewardlist", pOnResponseDelegate));

        }));
    }

    /// <summary>
    /// This and the following box-reward requests share one shape. Each stores the line id on its
    /// own log type and posts it as "line_id" to a different endpoint.
    /// </summary>
    public void Request_ReqStartBoxReward(int pLineID, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.ReqStartBoxReward lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.ReqStartBoxReward)) as GameLogger.ReqStartBoxReward;
        lLogData.vLineID = pLineID;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("line_id", lLogData.vLineID);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "reqstartboxreward", pOnResponseDelegate));


        }));
    }

    public void Request_GetBoxReward(int pLineID, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.GetBoxReward lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.GetBoxReward)) as GameLogger.GetBoxReward;
        lLogData.vLineID = pLineID;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("line_id", lLogData.vLineID);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "getboxreward", pOnResponseDelegate));


        }));
    }

    public void Request_GetImmediatelyBoxReward(int pLineID, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.GetImmediatelyBoxReward lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.GetImmediatelyBoxReward)) as GameLogger.GetImmediatelyBoxReward;
        lLogData.vLineID = pLineID;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("line_id", lLogData.vLineID);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "getimmediatelyboxreward", pOnResponseDelegate));


        }));
    }

    public void Request_ReqOneMoreBoxReward(int pLineID, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.ReqOneMoreBoxReward lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.ReqOneMoreBoxReward)) as GameLogger.ReqOneMoreBoxReward;
        lLogData.vLineID = pLineID;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("line_id", lLogData.vLineID);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "reqonemoreopenbox", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// Sends only the session fields to "shopItemList".
    /// </summary>
    public void Request_ShopItemList(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        _EnQueue(new HttpPacket(GameLogger.NewLogDataInstance(GameLogger.LogType.ShopItemList), pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            StartCoroutine(vHttpConnector.Request(lWwwForm, "shopItemList", pOnResponseDelegate));

        }));
    }

    /// <summary>
    /// All five purchase values are stored on ReqBuyShopItem and copied into identically named
    /// snake_case fields when the packet is dispatched.
    /// </summary>
    public void Request_BuyShopItem(int pShopCategory, int pItemType, int pItemIndex, int pItemKind1Count, int pPrice, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.ReqBuyShopItem lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.BuyShopItem)) as GameLogger.ReqBuyShopItem;
        lLogData.vShopCategory = pShopCategory;
        lLogData.vItemType = pItemType;
        lLogData.vItemIndex = pItemIndex;
        lLogData.vItemKind1Count = pItemKind1Count;
        lLogData.vPrice = pPrice;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("shop_category", lLogData.vShopCategory);
            lWwwForm.AddField("item_type", lLogData.vItemType);
            lWwwForm.AddField("item_index", lLogData.vItemIndex);
            lWwwForm.AddField("item_kind1_count", lLogData.vItemKind1Count);
            lWwwForm.AddField("price", lLogData.vPrice);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "buyShopItem", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// The in-app info string is forwarded unchanged as "in_app_info".
    /// </summary>
    public void Request_BuyDRAREBEXInApp(string pInAppInfo, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.ReqBuyDRAREBEXInApp lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.BuyDRAREBEXInApp)) as GameLogger.ReqBuyDRAREBEXInApp;
        lLogData.vInAppInfo = pInAppInfo;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("in_app_info", lLogData.vInAppInfo);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "buyDRAREBEXInApp", pOnResponseDelegate));


        }));
    }

    /// <summary>
    /// Multiple in-app infos go out as one JSON-array string under the same "in_app_info" field
    /// name that the single purchase uses.
    /// </summary>
    public void Request_RetryDRAREBEXInApp(List<string> pInAppInfos, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.ReqRetryDRAREBEXInApp lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.RetryDRAREBEXInApp)) as GameLogger.ReqRetryDRAREBEXInApp;
        lLogData.vInAppInfos = pInAppInfos;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {

            string inAppInfos = LibShare.Json.Serialize(lLogData.vInAppInfos);

            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("in_app_info", inAppInfos);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "retryDRAREBEXInApp", pOnResponseDelegate));


        }));
    }

    public void Request_TutorialList(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.TutorialList lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.TutorialList)) as GameLogger.TutorialList;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            StartCoroutine(vHttpConnector.Request(lWwwForm, "tutoriallist", pOnResponseDelegate));

        }));
    }

    /// <summary>
    /// The tutorial id and selected character id come from the captured parameters. The
    /// CompleteTutorialID log data is left unfilled.
    /// </summary>
    public void Request_CompleteTutorialID(int pTutorialID, int pSelectCharID, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.CompleteTutorialID lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.CompleteTutorialID)) as GameLogger.CompleteTutorialID;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
			//튜토리얼 완료 Id
            lWwwForm.AddField("tutorial_clear_id", pTutorialID);
			//튜토리얼 선택 캐릭터 Id
            lWwwForm.AddField("select_char_id", pSelectCharID);
            
            StartCoroutine(vHttpConnector.Request(lWwwForm, "tutorialclear", pOnResponseDelegate));
            
        }));
    }

    public void Request_RefillTutorialGold(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.RefillTutorialGold lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.RefillTutorialGold)) as GameLogger.RefillTutorialGold;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            StartCoroutine(vHttpConnector.Request(lWwwForm, "tutorialrefillgold", pOnResponseDelegate));
        }));
    }

    /// <summary>
    /// Posts the tutorial id as "tutorial_clear_id", the same field the clear request uses, with
    /// the win value as "isWin".
    /// </summary>
    public void Request_UpdateTutorialMatchResult(int pTutorialID, int pWin, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.TutorialMatchResult lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.TutorialMatchResult)) as GameLogger.TutorialMatchResult;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            
            lWwwForm.AddField("tutorial_clear_id", pTutorialID);
            lWwwForm.AddField("isWin", pWin);

            StartCoroutine(vHttpConnector.Request(lWwwForm, "tutorialmatchresult", pOnResponseDelegate));
        }));
    }

    /// <summary>
    /// The line id is stored on the log data and also posted from the captured parameter. Both hold
    /// the same value.
    /// </summary>
    public void Request_TreasureBoxWatchAd(int pLineID, GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.TreasureBoxWatchAd lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.TreasureBoxWatchAd)) as GameLogger.TreasureBoxWatchAd;
        lLogData.vLineID = pLineID;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("line_id", pLineID);
            StartCoroutine(vHttpConnector.Request(lWwwForm, "reqTreasureBoxWatchAd", pOnResponseDelegate));
        }));
    }

    public void Request_FreebieBoxWatchAd(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.FreebieBoxWatchAd lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.FreebieBoxWatchAd)) as GameLogger.FreebieBoxWatchAd;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            StartCoroutine(vHttpConnector.Request(lWwwForm, "reqFreebieBoxWatchAd", pOnResponseDelegate));
        }));
    }

    /// <summary>
    /// The language is sent as the lowercased ToString of LocalizingTable's current language, so a
    /// value named English would be sent as "english".
    /// </summary>
    public void Request_LobbyNotice(GameNetworkProtocol.OnResponseDelegate pResponseDelegate)
    {
        GameLogger.LobbyNotice lLogData = (GameLogger.NewLogDataInstance(GameLogger.LogType.LobbyNotice)) as GameLogger.LobbyNotice;

        _EnQueue(new HttpPacket(lLogData, pResponseDelegate, (pHttpPacket, pOnResponseDelegate) =>
        {
            WWWForm lWwwForm = _NewWWWForm();
            lWwwForm.AddField("lang", LocalizingTable.get.aLanguage.ToString().ToLower());
            StartCoroutine(vHttpConnector.Request(lWwwForm, "lobbynotice", pOnResponseDelegate));
        }));
    }

    private string _GetServerUrl()
    {
        string _url;
        switch (vConnectionServer)
        {
            case ConnectionServer.PVPLocal:
                _url = vLocalServerUrl;
                break;
            case ConnectionServer.PVPLocalDev:
                _url = vLocalDevServerUrl;
                break;
            case ConnectionServer.PVPDevelop:
                _url = GameConfig.get.aPVPDevelopServerUrl;
                break;
            case ConnectionServer.PVPLive:
                _url = GameConfig.get.aPVPLiveServerUrl;
                break;
            case ConnectionServer.PVPReview:
                _url = GameConfig.get.aPVPDevelopServerUrl.Replace("38400", "38600");
                break;
            default:
                _url =  GameConfig.get.aPVPLiveServerUrl;
                break;
        }
        return _url;
    }

    /// <summary>
    /// Returns 2 in the Unity editor and 0 otherwise. _Request_Login sends this value as the "os"
    /// field.
    /// </summary>
    private int _GetOsCode()
    {   
        return (Application.isEditor == true) ? 2 : 0;
    }

    /// <summary>
    /// Stops any stored connect coroutine. If the client is marked online, it then fires a "logout"
    /// request with no response delegate and marks itself offline right away, without waiting for
    /// the reply. The request is started directly, so it does not pass through the packet queue.
    /// </summary>
    private void _DisconnectNetwork()
    {
        if (mConnectNetworkCoroutine != null)
        {
            StopCoroutine(mConnectNetworkCoroutine);
            mConnectNetworkCoroutine = null;
        }

        if (mIsServerOnline == true)
        {
            WWWForm lWwwForm = new WWWForm();
            
            StartCoroutine(vHttpConnector.Request(lWwwForm, "logout", null));
    
            mIsServerOnline = false;
        }
    }

    #region work
    /// <summary>
    /// Base form for requests that need an authenticated session: "id" from vManager.aAccountGuid
    /// and "sessionid" from the user data. Check-alive, login and prev-login do not use it.
    /// </summary>
    private WWWForm _NewWWWForm()
    {
        WWWForm lWwwForm = new WWWForm();
        lWwwForm.AddField("id", vManager.aAccountGuid);
        lWwwForm.AddField("sessionid", vManager.vUserData.aSessionId);
        return lWwwForm;
    }
    /// <summary>
    /// Posts an empty form to "alive". Whether it succeeds is handled entirely by the bound
    /// response delegate.
    /// </summary>
    private void _Request_Check_Alive(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = new WWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "alive", pOnResponseDelegate));
    }
    /// <summary>
    /// Reads every login field from the packet's LoginData. It is called when the packet is
    /// dispatched, not when Request_Login runs.
    /// </summary>
    private void _Request_Login(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        GameLogger.LoginData lLogData = pHttpPacket.vLogData as GameLogger.LoginData;

        string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;

        WWWForm lWwwForm = new WWWForm();
        lWwwForm.AddField("udid", deviceUniqueIdentifier);
        lWwwForm.AddField("id", lLogData.vBribevelLoginId);
        lWwwForm.AddField("account_type", lLogData.vAccountType);
        // Unlike time_zone_offset, which was captured at request time, the local login date is
        // taken when the packet is actually sent.
        lWwwForm.AddField("login_date_local", NodeUtil.GetLocalJavaScriptMilliseconds(DateTime.Now).ToString());
        lWwwForm.AddField("country", lLogData.vCountry);
        lWwwForm.AddField("version", GameManager.main.aAppVersion);
        lWwwForm.AddField("os", _GetOsCode());
        lWwwForm.AddField("platform", lLogData.vPlatform);
        lWwwForm.AddField("platform_id", lLogData.vPlatformId);
        lWwwForm.AddField("platform_nickname", lLogData.vPlatformNickname);
        lWwwForm.AddField("profile_image_url", lLogData.vProfileImageURL);
        lWwwForm.AddField("conflict_id", lLogData.vConflictId);
        // Narrows the stored long minute offset to int. For example, -300 for UTC-5 is sent as
        // -300.
        lWwwForm.AddField("time_zone_offset", (int)lLogData.vTimeSpan);

        StartCoroutine(vHttpConnector.Request(lWwwForm, "login", pOnResponseDelegate));

    }

    private void _Request_CharacterList(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "charlist", pOnResponseDelegate));
    }

    private void _Request_QuestList(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "questlist", pOnResponseDelegate));
    }

    private void _Request_UserInfo(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "userinfo", pOnResponseDelegate));
    }

    /// <summary>
    /// Serializes the platform friend list into one JSON string just before posting it as
    /// "platform_friends".
    /// </summary>
    private void _Request_FriendList(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        GameLogger.FriendListData lLogData = pHttpPacket.vLogData as GameLogger.FriendListData;

        string pPlatformFriends = LibShare.Json.Serialize(lLogData.vPlatformFriends);

        WWWForm lWwwForm = _NewWWWForm();
        lWwwForm.AddField("platform_friends", pPlatformFriends);
        StartCoroutine(vHttpConnector.Request(lWwwForm, "friendlist", pOnResponseDelegate));
    }

    private void _Request_RequestFriend(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        GameLogger.RequestFriendData lLogData = pHttpPacket.vLogData as GameLogger.RequestFriendData;

        WWWForm lWwwForm = _NewWWWForm();
        lWwwForm.AddField("other_id", lLogData.vOtherID);
        lWwwForm.AddField("relation_status", lLogData.vRelationStatus);

        StartCoroutine(vHttpConnector.Request(lWwwForm, "requestfriend", pOnResponseDelegate));

    }

    /// <summary>
    /// Uses the time captured in Request_CharacterUpgrade and converts it with NodeUtil into the
    /// millisecond string sent as "upgrade_date_local".
    /// </summary>
    private void _Request_CharacterUpgrade(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        GameLogger.CharacterUpgradeData lLogData = pHttpPacket.vLogData as GameLogger.CharacterUpgradeData;
        WWWForm lWwwForm = _NewWWWForm();
        lWwwForm.AddField("char_number", lLogData.vUpgradeCharacter);
        lWwwForm.AddField("upgrade_type", lLogData.vUpgradeType);
        lWwwForm.AddField("upgrade_date_local", NodeUtil.GetLocalJavaScriptMilliseconds(lLogData.vLogLocalTime).ToString());
        StartCoroutine(vHttpConnector.Request(lWwwForm, "charupgrade", pOnResponseDelegate));
    }

    private void _Request_ShowMeTheMoney(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "showmethemoney", pOnResponseDelegate));
    }

    private void _Request_AddGift(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "addgift", pOnResponseDelegate));
    }

    private void _Request_FreeChargeRewardList(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "freerewardlist", pOnResponseDelegate));
    }

    private void _Request_GetFreeChargeReward(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        GameLogger.GetFreeChargeReward lLogData = pHttpPacket.vLogData as GameLogger.GetFreeChargeReward;
        WWWForm lWwwForm = _NewWWWForm();
        lWwwForm.AddField("free_reward_type", lLogData.vType);
        lWwwForm.AddField("delta_value", lLogData.vDeltaValue);
        StartCoroutine(vHttpConnector.Request(lWwwForm, "getfreechargereward", pOnResponseDelegate));
    }

    private void _Request_GetGiftCount(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "getgiftcount", pOnResponseDelegate));
    }

    private void _Request_GiftList(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "giftlist", pOnResponseDelegate));
    }

    private void _Request_GetGift(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        GameLogger.GetGift lLogData = pHttpPacket.vLogData as GameLogger.GetGift;
        WWWForm lWwwForm = _NewWWWForm();
        lWwwForm.AddField("gsn", lLogData.vGsn);
        StartCoroutine(vHttpConnector.Request(lWwwForm, "getgift", pOnResponseDelegate));
    }

    private void _Request_GetAllGift(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "getallgift", pOnResponseDelegate));
    }

    private void _Request_Offerwall_Reward(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        WWWForm lWwwForm = _NewWWWForm();
        StartCoroutine(vHttpConnector.Request(lWwwForm, "updatediamond", pOnResponseDelegate));
    }

    /// <summary>
    /// The quest id list is sent as one JSON string under "quests". An empty list is still sent,
    /// serialized as an empty array.
    /// </summary>
    private void _Request_GetQuestReward(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate)
    {
        
        GameLogger.GetQuestRewardData lLogData = pHttpPacket.vLogData as GameLogger.GetQuestRewardData;
        string quests = LibShare.Json.Serialize(lLogData.vQuestIds);
        WWWForm lWwwForm = _NewWWWForm();
        lWwwForm.AddField("quests", quests);
        StartCoroutine(vHttpConnector.Request(lWwwForm, "getquestreward", pOnResponseDelegate));
    }
    #endregion


    #region queue work
    /// <summary>
    /// Under the queue lock, drops the packet if its log data Equals that of aLastEnQueuePacket and
    /// logs "duplicated packet enqueue". Otherwise it appends the packet to the tail.
    /// </summary>
    private void _EnQueue(HttpPacket pPacketData)
    {
        lock (mLogQueueLock)
        {
            if (aLastEnQueuePacket != null && aLastEnQueuePacket.vLogData.Equals(pPacketData.vLogData))
            {
                Logger.Log("duplicated packet enqueue",false);
                return;
            }
            
            mLogQueue.Enqueue(pPacketData);
        }   
    }

    /// <summary>
    /// Returns null when the queue is empty. _SendPacket relies on that to idle for a frame instead
    /// of blocking.
    /// </summary>
    private HttpPacket _DeQueue()
    {
        HttpPacket lData = null;
        lock(mLogQueueLock)
        {
            if(mLogQueue.Count > 0)
            {
                lData = mLogQueue.Dequeue();
            }
        }
        return lData;
    }

    /// <summary>
    /// Queue.Peek throws InvalidOperationException on an empty queue, so callers must check the
    /// count first.
    /// </summary>
    private HttpPacket _PeekQueue()
    {
        HttpPacket lData;
        lock(mLogQueueLock)
        {
            lData = mLogQueue.Peek();
        }

        return lData;
    }

    private void _ClearQueue()
    {
        lock(mLogQueueLock)
        {
            mLogQueue.Clear();
        }
    }

    /// <summary>
    /// Appends every pending packet after those already in pQueue, then clears the main queue. A
    /// failed packet A with B and C waiting gives a retry queue of A, B, C. The snapshot is read
    /// outside the lock.
    /// </summary>
    private Queue<HttpPacket> _CopyQueue(Queue<HttpPacket> pQueue)
    {

        HttpPacket[] _array =mLogQueue.ToArray();
        for(int i =0;i<_array.Length;i++)
        {
            pQueue.Enqueue(_array[i]);
        }
        _ClearQueue();
        return pQueue;
    }
    #endregion

    #region coroutine

    /// <summary>
    /// Runs for the component's lifetime and sends at most one packet at a time. On each pass it
    /// dequeues, dispatches, waits for completion, then yields one frame. While the queue is empty
    /// it just yields each frame.
    /// </summary>
    IEnumerator _SendPacket()
    {
        while(true)
        {
            HttpPacket lHttpPacket = _DeQueue();

            if(lHttpPacket != null)
            {
                _EnableLoadingCircle();
                // Retried packets come back already marked complete from their earlier failure.
                // Resetting the flag here keeps the wait below from ending immediately.
                lHttpPacket.vIsSendComplete = false;
                // The packet's own callback builds its form and starts the HTTP coroutine, and the
                // bound delegate receives the reply. Every path in that delegate must set
                // vIsSendComplete, or this loop waits forever.
                lHttpPacket.vRequestDelegate(lHttpPacket, _BindHttpConnectorDelegate(lHttpPacket));

                yield return new WaitUntil(()=>
                {
                    return lHttpPacket.vIsSendComplete;
                });
            }


            yield return null;
        }


    }

    #endregion


    /// <summary>
    /// Builds the per-packet reply handler. It records the server state, then either forwards
    /// errcode and response to the caller, or handles session errors and transport failures itself.
    /// Each path marks the packet complete so that _SendPacket can continue.
    /// </summary>
    private HttpConnector.OnResponseDelegate _BindHttpConnectorDelegate(HttpPacket pHttpPacket)
    {
        return (pResponse, pErrorCode) =>
        {
            
            Logger.Log("GameHttpNetwork HttpConnector.aOnResponseDelegate : Type :" + pHttpPacket.vLogData.vLogType +" : ErrorCode : " + pErrorCode + ":  mIsServerOnline : " +mIsServerOnline,false);

            // The circle is hidden only when nothing else is waiting. With more packets queued it
            // stays up across consecutive requests.
            if(mLogQueue.Count <= 0)
            {
                _DisableLoadingCircle();   
            }

            int lErrCode = 0;

            if(pErrorCode == HttpConnector.ErrorCode.None)
            {
                mIsServerOnline = true;

                
                // Any reply without a transport error counts as proof that the server is online.
                // The response must contain an "errcode" that parses as an int, or int.Parse
                // throws here.
                lErrCode = int.Parse(pResponse["errcode"].ToString());
                
            }
            else
            {
                // In the loading scene a transport failure drops every queued packet and falls
                // through to the switch. The caller's delegate then receives 999999 with the raw
                // response, and no retry popup is shown.
                if(SceneManager.GetActiveScene().name == GameManager.main.vLoadingSceneName)
                {
                    mIsServerOnline = false;
                    pHttpPacket.vIsSendComplete = true;
                    lErrCode = 999999;
                    _ClearQueue();
                }
                else
                {
                    mIsServerOnline = false;
                    pHttpPacket.vIsSendComplete = true;
                    HttpPacket lReSendPacket = null;

                    // Only NoServer and NetworkTimeOut put the failed packet back. For other
                    // transport errors the queue is cleared and the popup receives an empty queue.
                    if(pErrorCode == HttpConnector.ErrorCode.NoServer || pErrorCode == HttpConnector.ErrorCode.NetworkTimeOut)
                    {
                        lReSendPacket = pHttpPacket;
                    }


                    if( lReSendPacket != null)
                    {
                        Queue<HttpPacket> lQueue = new Queue<HttpPacket>();
                        lQueue.Enqueue(lReSendPacket);
                        lQueue = _CopyQueue(lQueue);
                        _ClearQueue();

                        // Hands the failed packet and everything queued after it to NetworkStatus.
                        // The caller's delegate is not invoked on this path because of the return
                        // below.
                        _ShowReTryPopup(lQueue);
                    }
                    else
                    {
                        _ClearQueue();
                        _ShowReTryPopup(new Queue<HttpPacket>());
                    }


                    return;
                }
            }

            switch(lErrCode)
            {
                // These server error codes clear all pending requests and restart loading through
                // the manager. The caller's response delegate is not called for them.
                case 3:
                case 6:
                case 7:
                {
                    pHttpPacket.vIsSendComplete = true;
                    _ClearQueue();
                    vManager.RestartLoading();
                }

                    break;
                default:
                {
                    // The caller's delegate runs before the packet is marked complete, and it
                    // receives the parsed errcode with the full response. A null delegate is
                    // skipped.
                    if(pHttpPacket.vResponseDelegate != null)
                    {
                        pHttpPacket.vResponseDelegate(lErrCode,pResponse);
                    }
                    pHttpPacket.vIsSendComplete = true;
                }
                    break;
            }
        };
    }

    #region NwtworkStatus
    /// <summary>
    /// Looks up a NetworkStatus once and caches it. The circle is shown only if one exists in the
    /// scene.
    /// </summary>
    private void _EnableLoadingCircle()
    {
        if(mNetworkStatus == null)
        {
            mNetworkStatus = FindObjectOfType<NetworkStatus>();
        }

        if(mNetworkStatus != null)
        {
            StartCoroutine(mNetworkStatus.EnableLoadingCircle());
        }
    }
    /// <summary>
    /// Does nothing until _EnableLoadingCircle has found a NetworkStatus.
    /// </summary>
    private void _DisableLoadingCircle()
    {
        if(mNetworkStatus != null)
        {
            mNetworkStatus.DisableLoadingCircle();
        }
    }

    /// <summary>
    /// Returns false without showing anything when no NetworkStatus is cached. In that case nothing
    /// here resubmits the packets in pQueue, since the main queue has already been cleared.
    /// </summary>
    private bool _ShowReTryPopup(Queue<HttpPacket> pQueue)
    {
        if(mNetworkStatus == null)
        {
            return false;
        }

        mNetworkStatus.ShowNetworkErrorPopup(pQueue);

        return true;
    }
    #endregion
}

/*
 * Keeps one Socket.IO connection to the game server for matchmaking and friend features,
 * reconnecting on its own and sending requests one at a time. Awake builds the websocket URL,
 * registers the singleton and gives the socket component InitNetwork as its event-binding
 * callback. CheckNetworkStatus then starts ReconnectNetwork, which loops until the socket reaches
 * Connected. The server's connect event starts the _SendPacket loop and sends the login packet,
 * and the registered event marks the client logged in and starts the heartbeat. Each Request_
 * method builds a JSON payload and passes it to _EnQueue; incoming event handlers update the match
 * flags and v-properties, then raise delegates or game alarms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;
using SocketIO;
using CombatJson;

public class GameSocketNetwork : MonoBehaviour
                               , IGameSocketNetworkProtocol
{
    public int testChannelNo;       // 채널 번호 0(기본) 1 or 2 (각각 고레벨)

    /// <summary>
    /// Appended to the HTTP server URL in _GetServerUrl; the query asks the Socket.IO server for
    /// Engine.IO protocol 4 over the websocket transport.
    /// </summary>
    private static readonly string cSocketIoPostfix = "socket.io/?EIO=4&transport=websocket";

    /// <summary>
    /// Server error codes, used to name the code in the log and to pick a case in _OnErrorCode; a
    /// value not listed here is logged as its number.
    /// </summary>
    enum ERRCODE {
        INVALID_USERINFO = 100001,
        LOCK_CHARACTER = 100002,
        INVALID_PMANGID = 100003,
        CANNOT_REQUEST_MATCH = 100004,
    }

    private SocketIOComponent mSocketIOComponent;
    /// <summary>
    /// Single instance kept across scenes, set once in Awake; any later copy destroys its own
    /// GameObject.
    /// </summary>
    private static GameSocketNetwork sMain;
    
    //socket
    private bool isWaitingMatch = false;
    /// <summary>
    /// isWaitingMatch above is set only by the server's waitmatch event and cleared by cancelmatch,
    /// matchinfo, a matching matchtarget answer or a new connection. This friend flag is set
    /// locally by Request_FriendMatch and cleared only by Request_CancelFriendMatch; while it is
    /// true, new friend-match requests are skipped and incoming invitations are declined
    /// automatically.
    /// </summary>
    private bool isWaitingFriendMatch = false;
    /// <summary>
    /// Target of the last matchtarget request; _OnMatchTarget compares the sender id with it to
    /// decide whether the answer ends the local wait.
    /// </summary>
    private string mLastRequestMatchTargetBribevelId = null;
    /// <summary>
    /// True from the registered event until DisconnectNetwork or _OnDisconnectToServer resets it.
    /// </summary>
    private bool mIsLogined = false;

    /// <summary>
    /// Set by the connect event and nulled by StopSendPacket; _EnQueue accepts packets only while
    /// it is non-null.
    /// </summary>
    private Coroutine mSendPacketCoroutine = null;
    /// <summary>
    /// Guards mSocketPacketQueue so enqueue, dequeue and clear never interleave.
    /// </summary>
    private object mPacketQueueLock = new object();
    private Queue<SocketPacket> mSocketPacketQueue = new Queue<SocketPacket>();
    /// <summary>
    /// Packet that has been emitted and is still waiting for its acknowledgement; cleared by the
    /// ack callback or by StopSendPacket.
    /// </summary>
    private SocketPacket mLastSocketPacket = null;

    /// <summary>
    /// Running ReconnectNetwork coroutine, or null; CheckNetworkStatus starts a new one only when
    /// this is null, so at most one reconnect loop runs.
    /// </summary>
    private Coroutine mReconnectCoroutine = null;

#region property
    #region Socket Protocol
    public bool aIsSocketConnected {
        get {
            // Both socket properties report false while the component is missing, so callers need
            // no null check.
            return (mSocketIOComponent != null ? mSocketIOComponent.aIsConnected : false);
        }
    }

    public bool aIsSocketUsing {
        get {
            return (mSocketIOComponent != null ? mSocketIOComponent.aIsUsing : false);
        }
    }

    public bool aIsLogined {
        get { return mIsLogined; }
    }

    public static GameSocketNetwork main {
        get { return sMain; }
    }

    public GameSocketNetworkProtocol.OnConnectNetworkDelegate aOnConnectNetworkDelegate { get; set; }
    public GameSocketNetworkProtocol.OnDisconnectNetworkDelegate aOnDisconnectNetworkDelegate { get; set; }
    public GameSocketNetworkProtocol.OnNetworkErrorDelegate aOnNetworkErrorDelegate { get; set; }
    public GameSocketNetworkProtocol.OnLoginDelegate aOnLoginDelegate { get; set; }

    /// <summary>
    /// Close delegate fires on the raw socket close event, separately from the disconnect delegate.
    /// The wait-match delegate receives the server payload, and the session delegate receives the
    /// completed flag and the ttl.
    /// </summary>
    public Action aOnCloseSocketDelegete { get; set; }
    public Action<CombatJson.JSONObject> aOnWaitMatchDelegate { get; set; }
    public Action aOnCancelMatchDelegate { get; set; }
    public Action aOnMatchInfoDelegate { get; set; }
    public Action aOnResultInfoDelegate { get; set; }
    public Action aOnRecvAddFriendDelegate { get; set; }
    public Action aOnRecvAcceptFriendDelegate { get; set; }
    public Action<bool, int> aOnMatchSessionDelegate { get; set; }

    // [HACK] 멀티plm에서 Stage서버ip,port, roomid받아오는 네트워크부분 
    public string vStageServerIP { get; private set; }
    /// <summary>
    /// Stage server IP and port, room id and opponent info are filled from the matchinfo event;
    /// vOtherInfo is also replaced by friend-match events and SetTutorial_OtherInfo.
    /// </summary>
    public int vStageServerPort { get; private set; }
    public string vRoomId { get; private set; }
    public string vOtherInfo { get; private set; }
    /// <summary>
    /// Whole resultinfo payload, kept as JSON text for listeners of the result delegate.
    /// </summary>
    public string vResultInfo { get; private set; }

    /// <summary>
    /// Sender of the most recent addfriend event; each new request overwrites it.
    /// </summary>
    public string vRequestFriendSenderId { get; private set; }

    #endregion
#endregion

#region Unity
    private void Awake()
    {
        // A second copy destroys itself, so sMain keeps pointing at the first instance.
        if (sMain != null) {
            GameObject.DestroyObject(this.gameObject);
            return;
        }

        var lServerUrl = _GetServerUrl();
        // Without a URL there is nothing to connect to, so the object is removed before becoming
        // the singleton; if it was the first instance, main stays null.
        if (string.IsNullOrEmpty(lServerUrl)) {
            GameObject.DestroyObject(this.gameObject);
            return;
        }

        sMain = this;
        // 신이 변경될때마다 소켓을 재생성하지 않기 때문에 Passive(SceneNetworkActivator)으로 인한 소켓 연결 문제이슈와 
        // Preload 소켓 계속 사용문제를 위해 DontDestroyOnLoad 해줌
        //-------------------------------------------------
        DontDestroyOnLoad(this.gameObject);

        mIsLogined = false;

        // Requires a SocketIOComponent on the same GameObject.
        mSocketIOComponent = GetComponent<SocketIOComponent>();        
        // socket url
        mSocketIOComponent.url = lServerUrl;
        mSocketIOComponent.aEventBindingDelegate = InitNetwork;

        // The socket is not in use yet, so this starts the reconnect coroutine, which makes the
        // first connection; the sceneLoaded hook repeats the check after each scene load.
        CheckNetworkStatus();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
		// Unsubscribes the static scene event so it no longer targets this destroyed object, and
		// stops the reconnect loop before DisconnectNetwork closes the socket.
		SceneManager.sceneLoaded -= OnSceneLoaded;
        if (mReconnectCoroutine != null) {
            StopCoroutine(mReconnectCoroutine);
            mReconnectCoroutine = null;
        }
        DisconnectNetwork();
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Passing true when the socket thread has reached Disconnected forces a reconnect even if
        // the component still reports being in use.
        CheckNetworkStatus(mSocketIOComponent.CheckSocketThreadState(SocketThreadState.Disconnected));
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus) { // 윈도우상태에서는 포커스 유무에상관없이 연결 체크
            CheckNetworkStatus(mSocketIOComponent.CheckSocketThreadState(SocketThreadState.Disconnected));
        }
    }
#endregion

#region Network
    // STEP 1 - 초기 함수 ( BindEvent )
    public void InitNetwork() {
        mSocketIOComponent.On("open", (e) => {
            Logger.Log("[GameSocketNetwork] open SocketIO");
        });

        // close and error only notify listeners; disconnect also schedules reconnection.
        mSocketIOComponent.On("close", _OnCloseSocket);
        mSocketIOComponent.On("disconnect", _OnDisconnectToServer);
        mSocketIOComponent.On("error", _OnSocketError);
        
        // SEPT 3 - 로그인
        mSocketIOComponent.On("connect", _OnConnectNetwork);            // OnConnectServer Delegate
        // connect starts the send loop and the login request; registered is the server's answer to
        // that login.
        mSocketIOComponent.On("registered", _OnLogin);

        // Matchmaking and friend events; each handler reads fields from pEvent.data by key.
        mSocketIOComponent.On("waitmatch", _OnWaitMatch);
        mSocketIOComponent.On("cancelmatch", _OnCancelMatch);
        mSocketIOComponent.On("matchinfo", _OnMatchInfo);
        mSocketIOComponent.On("resultinfo", _OnResultInfo);
        mSocketIOComponent.On("matchtarget", _OnMatchTarget);
        mSocketIOComponent.On("addfriend", _OnAddFriend);
        mSocketIOComponent.On("acceptfriend", _OnAcceptFriend);
        mSocketIOComponent.On("connectedalarm", _OnConnectedAlarm);
        mSocketIOComponent.On("connectedfriend", _OnConnectedFriend);
        mSocketIOComponent.On("friendmatch", _OnFriendMatch);
        mSocketIOComponent.On("resultfriendmatch", _OnResultFriendMatch);
        mSocketIOComponent.On("matchsession", _OnMatchSession);

        mSocketIOComponent.On("ERRCODE", _OnErrorCode);        
        mSocketIOComponent.On("inlinenotice", _OnInlineNotice);
    }

    // SEPT 2
    public void ConnectNetwork() {
        if (aIsSocketUsing) { // 연결중인 상황이라면
            return;
        }

        // Packets queued for an earlier connection are discarded here, and _EnQueue rejects new
        // ones until the connect event restarts the send loop.
        StopSendPacket();
        // 소켓 연결 시도
        mSocketIOComponent.Connect();
    }

    public void TestDisconnect() {
        mSocketIOComponent.TestClose();
    }

    public void DisconnectNetwork() {
        if (!aIsSocketUsing) { // 연결되지 않은 상황이면
            return;
        }

        // The queue and the logged-in flag are cleared first, so nothing queued carries over into
        // a later connection.
        StopSendPacket();
        mIsLogined = false;
        Logger.Log("[GameSocketNetwork] DisconnectNetwork()");
        // 재연결 기능 끊기
        mSocketIOComponent.aAutoReconnect = false;
        mSocketIOComponent.Close();
    }

    // REQ~ , IN~
    // SEPT 4 - 서버에 로그인하기
    public void Request_Login(string pLoginId)
    {
        // Sends a random unlocked character as the selection, or the number 0 when none is
        // available.
        var lJumpCharacter = GameManager.main.vUserData.GetUnlockedCharacterRandom();
        int lCharacterNumber = lJumpCharacter != null ? lJumpCharacter.aCharNumber : 0;
        var lData = new CombatJson.JSONObject();
        lData.AddField("pmangid", pLoginId);
        lData.AddField("char_selection", lCharacterNumber);
        lData.AddField("sessionid", GameManager.main.vUserData.aSessionId);

        // Queued only if the send loop is running, which is why _OnConnectNetwork starts it before
        // calling this.
        _EnQueue(new SocketPacket("connectpmangid", lData));           
    }

    public void Request_Match(JumpCharacter jumpCharacter, int channel = -1)
    {
        // The request is skipped while a stage room is in play, while the server has already
        // reported waitmatch, or when the character is locked; the caller gets no signal that it
        // was skipped.
        if (StageProtocol.IsPlayingInRoom) {
            return;
        }

        if (isWaitingMatch) { // 이미 매칭중(대기중)이면 
            return;
        }

        if (GameManager.main.vUserData.CheckIsCharacterUnlocked(jumpCharacter) == false) { // 해금안된 캐릭터면
            return;
        }
        
        var lData = new CombatJson.JSONObject();
        lData.AddField("char_selection", jumpCharacter.aCharNumber);
        // A channel of -1, the default, is sent as channel 0; any other value is sent as given, so
        // 2 stays 2.
        lData.AddField("channel", channel != -1? channel : 0);
        lData.AddField("friendmatch", false);

        _EnQueue(new SocketPacket("match", lData));
    }

    // 매칭중인 유저 매칭작업(카드로 등록된 상대유저의 매칭목록에서 해당유저와 매칭시도 Or 매칭취소)
    public void Request_MatchTarget(JumpCharacter jumpCharacter, int channel, bool friendMatch, string pTargetBribevelId, int pState) {
        if (StageProtocol.IsPlayingInRoom) {
            return;
        }

        // The waiting and lock checks apply only to a Request state; every other state is sent
        // even while a match is pending.
        if (pState == (int)MatchingUserInfo.ReMatchingState.Request)
        {
            if (isWaitingMatch) // 이미 매칭중(대기중)이면 
            {
                return;
            }

            if (GameManager.main.vUserData.CheckIsCharacterUnlocked(jumpCharacter) == false) // 해금안된 캐릭터면
            {
                return;
            }
        }

        var lData = new CombatJson.JSONObject();
        lData.AddField("target", pTargetBribevelId);
        lData.AddField("char_selection", jumpCharacter.aCharNumber);
        lData.AddField("channel", channel != -1 ? channel : 0);
        lData.AddField("friendmatch", friendMatch);
        lData.AddField("state", pState);

        _EnQueue(new SocketPacket("matchtarget", lData));

        // Recorded even if _EnQueue dropped the packet; _OnMatchTarget checks replies against it.
        mLastRequestMatchTargetBribevelId = pTargetBribevelId;
    }

    // 매칭중인 유저 매칭 취소
    public void Request_Cancel_Match() {
        if (StageProtocol.IsPlayingInRoom) {
            return;
        }
        // Sends an empty payload; isWaitingMatch is cleared only when the server answers with
        // cancelmatch.
        _EnQueue(new SocketPacket("cancelmatch", new CombatJson.JSONObject()));
    }

    // 친구 신청
    public void Request_AddFriend(string pTargetBribevelId, int pIsMatching) {
        if (StageProtocol.IsPlayingInRoom) {
            return;
        }

        if (isWaitingMatch) { // 이미 매칭중(대기중)이면 
            return;
        }

        var lData = new CombatJson.JSONObject();
        lData.AddField("target", pTargetBribevelId);
        lData.AddField("ismatching", pIsMatching);
        _EnQueue(new SocketPacket("addfriend", lData));
    }

    // 친구 신청 수락
    public void Request_AcceptFriend(string pTargetBribevelId) {
        // Unlike the other friend requests, this one makes no room or waiting check.
        var lData = new CombatJson.JSONObject();
        lData.AddField("target", pTargetBribevelId);
        _EnQueue(new SocketPacket("acceptfriend", lData));
    }

    // 접속중인 친구 목록
    public void Request_ConnectedFriends() {
        // Also sent automatically by _OnLogin after each login.
        _EnQueue(new SocketPacket("connectedfriend", new CombatJson.JSONObject()));
    }

    // 지인 대전 요청
    public void Request_FriendMatch(string pTargetBribevelId, JumpCharacter pJumpCharacter) {
        if (StageProtocol.IsPlayingInRoom) {
            return;
        }

        if (isWaitingFriendMatch) { // 이미 매칭중(대기중)이면 
            return;
        }

        if (GameManager.main.vUserData.CheckIsCharacterUnlocked(pJumpCharacter) == false) { // 해금안된 캐릭터면
            return;
        }

        // Set before the packet is queued, and no server event in this class clears it.
        isWaitingFriendMatch = true;

        var lData = new CombatJson.JSONObject();
        lData.AddField("target", pTargetBribevelId);
        lData.AddField("char_selection", pJumpCharacter.aCharNumber);

        _EnQueue(new SocketPacket("friendmatch", lData));
    }

    // 지인 대전 요청 취소
    public void Request_CancelFriendMatch()
    {
        // Only clears the local flag; nothing is sent to the server.
        isWaitingFriendMatch = false;
    }

    // 지인 대전 요청 결과
    public void Request_ResultFriendMatch(string pTargetBribevelId, int pResult, JumpCharacter pJumpCharacter) {
        // pResult is sent as given, and _OnFriendMatch passes 1 when it declines automatically. A
        // locked character skips the reply entirely.
        if (GameManager.main.vUserData.CheckIsCharacterUnlocked(pJumpCharacter) == false) { // 해금안된 캐릭터면
            return;
        }

        var lData = new CombatJson.JSONObject();
        lData.AddField("target", pTargetBribevelId);
        lData.AddField("result", pResult);
        lData.AddField("char_selection", pJumpCharacter.aCharNumber);

        _EnQueue(new SocketPacket("resultfriendmatch", lData));
    }

    // Heartbeat
    IEnumerator Request_Heartbeat() {
        // Started by name in _OnLogin so StopCoroutine by name can restart it. While the socket is
        // connected it waits 240 seconds and then queues a heartbeat; otherwise it rechecks the
        // state every second.
        while (true)
        {
            if (mSocketIOComponent.CheckSocketThreadState(SocketThreadState.Connected)) {
                // The wait comes before the send, so the first heartbeat goes out 240 seconds
                // after login, not at login.
                yield return new WaitForSeconds(240f);
                _EnQueue(new SocketPacket("heartbeat", new CombatJson.JSONObject()));
            } else {
                yield return new WaitForSeconds(1.0f);  
            }           
        }        
    }

    // 매치결과 캐싱 데이터 요청
    public void Request_MatchResultCache(string pRoomId) {
        var lData = new CombatJson.JSONObject();
        lData.AddField("roomid", pRoomId);
        _EnQueue(new SocketPacket("matchresultcache", lData));
    }

    // 매칭서버에서 나의 매칭 세션을 체크중인지 수신
    public void Request_MathSession() {
        _EnQueue(new SocketPacket("matchsession", new CombatJson.JSONObject()));
    }
    
    /// <summary>
    /// Overwrites vOtherInfo, which matchinfo and friend-match events otherwise set.
    /// </summary>
    public void SetTutorial_OtherInfo(string pOtherInfo) {
        vOtherInfo = pOtherInfo;
    }
#endregion

#region Callback Event
    private string _GetServerUrl() {
        var lConnectionServer = GameManager.main.vHttpNetwork.vConnectionServer;
        string lServerUrl = string.Empty;
        if (lConnectionServer == GameHttpNetwork.ConnectionServer.PVPLocal
            || lConnectionServer == GameHttpNetwork.ConnectionServer.PVPLive) {
            // 배틀 로비용 socket서버 : ws프로토콜로 변경
            lServerUrl = GameManager.main.vHttpNetwork.vHttpConnector.aUrl.Replace("http", "ws") + cSocketIoPostfix;
        } else {
            // 그외 : http프로토콜을 그대로 살려줌
            lServerUrl = GameManager.main.vHttpNetwork.vHttpConnector.aUrl + cSocketIoPostfix;
        }
        // On the PVP path these replacements find nothing left to change.
        lServerUrl = lServerUrl.Replace("https://", "wss://"); // http or https -> ws or wss 프로토콜로 변경
        lServerUrl = lServerUrl.Replace("http://", "ws://");
        return lServerUrl;
    }

    // 서버 연결됨 이벤트
    private void _OnConnectNetwork(SocketIO.SocketIOEvent pEvent) {
        // The send loop must exist before Request_Login below, because _EnQueue drops packets
        // while mSendPacketCoroutine is null.
        mSendPacketCoroutine = StartCoroutine(_SendPacket());

        Logger.Log("[GameSocketNetwork] _OnConnectNetwork() - " + pEvent.name + "/" + pEvent.data);
        if (aOnConnectNetworkDelegate != null) {
            aOnConnectNetworkDelegate();
        }
        
        // A new connection has no pending server-side wait, so the local match flag is reset
        // before logging in with the account id.
        isWaitingMatch = false;
        Request_Login(GameManager.main.aAccountGuid);
    }

    // 서버 연결 종료됨 이벤트
    private void _OnDisconnectToServer(SocketIO.SocketIOEvent pEvent) {
        // Only the coroutine is stopped here; the queue is cleared later, when ConnectNetwork
        // calls StopSendPacket.
        if (mSendPacketCoroutine != null) {
            StopCoroutine(mSendPacketCoroutine);
        }
        Logger.Log("[GameSocketNetwork] _OnDisconnectToServer() - " + pEvent.name + "/" + pEvent.data);
        mIsLogined = false;

        if (aOnDisconnectNetworkDelegate != null) {
            aOnDisconnectNetworkDelegate();
        }

        // Passing true starts the reconnect loop even if the socket still counts as in use.
        CheckNetworkStatus(true);
    }

    // 네트워크 상태를 체크 후 재연결 시도
    private void CheckNetworkStatus (bool pDisconnected = false) {
        // Starts reconnecting when the socket is idle or the caller reports a disconnect; a loop
        // that is already running is left alone.
        if (!aIsSocketUsing || pDisconnected) {
            if (mReconnectCoroutine == null)
                mReconnectCoroutine = StartCoroutine(ReconnectNetwork());
        }
    }

    // 서버 연결 끊어지면 재연결 시도 코루틴
    private IEnumerator ReconnectNetwork()
    {
        while (true) {
            // Closing first lets every attempt, including retries after a failure, start from the
            // None state.
            mSocketIOComponent.Close();

            // 소켓연결이 끊겨 소켓상태가 None이 될때까지 대기함
            while (!mSocketIOComponent.CheckSocketThreadState(SocketThreadState.None)) {
                yield return null;
            }

            // ConnectNetwork returns early if the component still reports being in use.
            ConnectNetwork();

            // 소켓연결이 Connected상태가 될때까지 무한 대기함
            // Disconnected 는 소켓연결에 실패해서 종료된 경우
            while (mSocketIOComponent.CheckSocketThreadState(SocketThreadState.TryConnect)
                || mSocketIOComponent.CheckSocketThreadState(SocketThreadState.WaitConnect)) {
                yield return null;
            }

            // Any other end state, such as Disconnected after a failed connect, waits one second
            // and tries again; there is no limit on attempts.
            if (mSocketIOComponent.CheckSocketThreadState(SocketThreadState.Connected)) {
                break;
            }
            
            yield return new WaitForSeconds(1.0f);
        }

        // Cleared so a later disconnect can start a new loop.
        mReconnectCoroutine = null;
    }

    private void _OnSocketError(SocketIOEvent pEvent)
    {
        Logger.Log("[GameSocketNetwork] Network Error - " + pEvent.name + "/" + pEvent.data);
        if (aOnNetworkErrorDelegate != null) {
            aOnNetworkErrorDelegate();
        }
    }

    private void _OnCloseSocket(SocketIOEvent pEvent)
    {
        if (aOnCloseSocketDelegete != null) {
            aOnCloseSocketDelegete();
        }
    }

    private void _OnLogin(SocketIO.SocketIOEvent pEvent)
    {
        // Restarting by name resets the 240-second wait on every login and keeps a single
        // heartbeat loop running.
        StopCoroutine("Request_Heartbeat");
        StartCoroutine("Request_Heartbeat");

        if (aOnLoginDelegate != null) {
            aOnLoginDelegate(string.Empty);
        }

        // The login delegate receives an empty string; the logged-in flag is set only after
        // listeners and the friends request have run.
        Request_ConnectedFriends();

        mIsLogined = true;
    }

    private void _OnWaitMatch(SocketIO.SocketIOEvent pEvent)
    {
        // Server confirmation that the player is in the queue; Request_Match, Request_AddFriend
        // and a Request-state matchtarget are refused while this is set.
        isWaitingMatch = true;

        Logger.Log("[GameSocketNetwork] _OnWaitMatch " + pEvent.name + "/" + pEvent.data, true);

        if (aOnWaitMatchDelegate != null) {
            aOnWaitMatchDelegate(pEvent.data);
        }
    }

    private void _OnCancelMatch(SocketIO.SocketIOEvent pEvent)
    {
        isWaitingMatch = false;

        Logger.Log("[GameSocketNetwork] _OnCancelMatch " + pEvent.name + "/" + pEvent.data, true);
        if (aOnCancelMatchDelegate != null) {
            aOnCancelMatchDelegate();
        }
    }

    private void _OnMatchSession(SocketIO.SocketIOEvent pEvent)
    {
        Logger.Log("[GameSocketNetwork] _OnMatchSession " + pEvent.name + "/" + pEvent.data, true);
        // completed is read as a boolean, while ttl arrives as a string and is parsed; a
        // non-numeric ttl throws before the delegate runs.
        var lIsActivate = pEvent.data["completed"].b;
        int lTtl = int.Parse(pEvent.data["ttl"].s);

        if (aOnMatchSessionDelegate != null) {
            aOnMatchSessionDelegate(lIsActivate, lTtl);
        }
    }

    private void _OnMatchInfo(SocketIO.SocketIOEvent pEvent)
    {
        isWaitingMatch = false;

        Logger.Log("[GameSocketNetwork] _OnMatchInfo " + pEvent.name + "/" + pEvent.data, true);

        // stageserver is split on ':' into host and port, so "stagehost:9000" gives IP stagehost
        // and port 9000; a value without a colon throws at index 1.
        string lStageServer = pEvent.data["stageserver"].s;
        string[] lStageServerAry = lStageServer.Split(':');
        vStageServerIP = lStageServerAry[0];
        vStageServerPort = Int32.Parse(lStageServerAry[1]);

        vRoomId = pEvent.data["roomid"].s;
        // other is stored as its JSON text rather than as a string field.
        vOtherInfo = pEvent.data["other"].ToString();

        if (aOnMatchInfoDelegate != null) {
            aOnMatchInfoDelegate();
        }
    }

    private void _OnResultInfo(SocketIO.SocketIOEvent pEvent)
    {
        // endtype is parsed from its JSON text only for the log; listeners read the full payload
        // from vResultInfo.
        var lEndType = Int32.Parse(pEvent.data["endtype"].ToString());
        Logger.Log("[GameSocketNetwork] _OnResultInfo endType : " + lEndType, true);

        vResultInfo = pEvent.data.ToString();

        if (aOnResultInfoDelegate != null) {
            aOnResultInfoDelegate.Invoke();
        }
    }

    private void _OnMatchTarget(SocketIO.SocketIOEvent pEvent) {
        var lSenderId = pEvent.data["pmangid"].s;
        // state arrives as a string and is cast to ReMatchingState after parsing.
        MatchingUserInfo.ReMatchingState lReceiveState = (MatchingUserInfo.ReMatchingState)(int.Parse(pEvent.data["state"].s));        

        // Only a non-Request answer from the player last targeted ends the local wait; a Request
        // from that same player leaves isWaitingMatch set.
        if( lSenderId == mLastRequestMatchTargetBribevelId
            && lReceiveState != MatchingUserInfo.ReMatchingState.Request )
        {
            isWaitingMatch = false;
        }

        Logger.Log("[GameSocketNetwork] _OnMatchTarget Response : " + lReceiveState, true);

        // The answer goes to MatchingMgr when the matching scene is active, otherwise to
        // GameManager's friend-match state if a friend match is running; in any other case it is
        // only logged.
        if (SceneManager.GetActiveScene().name == GameManager.main.vBattleMatchingSceneName) {
            var lMatchingMgr = FindObjectOfType<MatchingMgr>();
            if (lMatchingMgr) {
                lMatchingMgr.RematchingResponse(lReceiveState, true);
            }
        }
        else if (GameManager.main.aFriendMatch) {
            GameManager.main.SetFriendMatchMatchingState(lReceiveState);
        }
    }

    private void _OnAddFriend(SocketIOEvent pEvent)
    {
        var lSenderId = pEvent.data["pmangid"].s;
        vRequestFriendSenderId = lSenderId;
        Logger.Log("[GameSocketNetwork] _OnAddFriend pmangid : " + lSenderId);

        if (aOnRecvAddFriendDelegate != null) {
            aOnRecvAddFriendDelegate.Invoke();
        }
    }

    private void _OnAcceptFriend(SocketIOEvent pEvent)
    {
        // The sender id is used only for logging; the delegate is invoked without arguments.
        var lSenderId = pEvent.data["pmangid"].s;
        Logger.Log("[GameSocketNetwork] _OnAcceptFriend pmangid : " + lSenderId);        
		
        if (aOnRecvAcceptFriendDelegate != null) {
            aOnRecvAcceptFriendDelegate.Invoke();
        }
    }

    private void _OnConnectedAlarm(SocketIOEvent pEvent)
    {
        // An alarm appears only when a known friend changes from offline to online; repeated
        // events for a friend already online, or unknown ids, change nothing.
        var lFriendID = pEvent.data["friendid"].s;

        GameUserData.GameUserFriend lGameUserFriend = GameManager.main.vUserData.GetFriendInfo(lFriendID);
        if (lGameUserFriend != null) {
            if (lGameUserFriend.vOnline == false) {
                lGameUserFriend.vOnline = true;
                // Wraps the nickname in Unity rich-text color markup before placing it into the
                // localized template.
                string lBribevelID = string.Format("<color=#BC9880FF>{0}</color>", lGameUserFriend.vNickname);
                string lAlarmText = string.Format(LocalizingTable.@get.GetLocalizingText("Connected_Friend_Alarm"), lBribevelID);
                GameManager.main.vGameAlarm.RecvAlarm(SystemNoticeAlarm.NewInstance(lAlarmText));
            }
        }

        Logger.Log("[GameSocketNetwork] _OnConnectedAlarm friendid : " + lFriendID);
    }

    private void _OnConnectedFriend(SocketIOEvent pEvent)
    {
        // Unlike _OnConnectedAlarm, this marks the friend online without raising an alarm.
        var lFriendID = pEvent.data["friendid"].s;

        GameUserData.GameUserFriend lGameUserFriend = GameManager.main.vUserData.GetFriendInfo(lFriendID);
        if (lGameUserFriend != null) {
            lGameUserFriend.vOnline = true;
        }

        Logger.Log("[GameSocketNetwork] _OnConnectedFriend friendid : " + pEvent.data["friendid"].s);
    }

    private void _OnFriendMatch(SocketIO.SocketIOEvent pEvent)
    {
        var lFriendID = pEvent.data["target"].s;
        // vOtherInfo is overwritten even when the invitation is then declined.
        vOtherInfo = pEvent.data["other"].ToString();

        var lUser = GameManager.main.vUserData.GetFriendInfo(lFriendID);
        Logger.Log("[GameSocketNetwork] _OnFriendMatch targetid : " + lFriendID, true);
        // Declines automatically when any of these hold: the player is in a stage room, a friend
        // match is already being sent, the sender is unknown or not Following, the lobby scene is
        // not active, neither the tutorial nor tutorial step 90 is cleared, or a popup other than
        // FriendListPopup is on top.
        if (StageProtocol.IsPlayingInRoom || isWaitingFriendMatch || lUser == null
            || !(lUser.vRelationStatus.Equals(GameUserData.GameUserFriend.GetRelationStatusString(GameUserData.GameUserFriend.ERELATION_STATUS.Following)))
            || SceneManager.GetActiveScene().name != GameManager.main.vBattleLobbySceneName
            || !(GameManager.main.vUserData.IsClearTutorial() || GameManager.main.vUserData.GetTutorialClearInfo(90))
            || (PopUpManager.main.PeekItem() != null && !PopUpManager.main.PeekItem().GetType().Equals(typeof(FriendListPopup)))
            ) 
        {
            // Uses the player's current character; if that character is locked,
            // Request_ResultFriendMatch sends nothing.
            Request_ResultFriendMatch(lFriendID, 1, GameManager.main.vUserData.aPlayerCharacter);
            return;
        }

        // Otherwise the player is asked to respond through an alarm.
        GameManager.main.vGameAlarm.RecvAlarm(RequestFriendMatchAlarm.NewInstance(lFriendID));
    }

    private void _OnResultFriendMatch(SocketIOEvent pEvent)
    {
        var lFriendID = pEvent.data["target"].s;
        // result is read as a number here, while most other fields are read as strings.
        var lFriendMatchResult = (int)pEvent.data["result"].n;

        vOtherInfo = pEvent.data["other"].ToString();
        GameManager.main.vGameAlarm.RecvAlarm(ResultFriendMatchAlarm.NewInstance(lFriendID, lFriendMatchResult));
        Logger.Log("[GameSocketNetwork] _OnResultFriendMatch result : " + lFriendMatchResult);
    }

    private void _OnErrorCode(SocketIOEvent pEvent)
    {
        int lErrorCode = -1;
        // int.TryParse sets lErrorCode to 0 on failure, so the starting value of -1 is never kept.
        int.TryParse(pEvent.data["ERRCODE"].ToString(), out lErrorCode);

        Logger.Log("[GameSocketNetwork] _OnErrorCode : " + (ERRCODE)lErrorCode);
        // Code 3 and INVALID_PMANGID both restart loading; every other code is only logged.
        switch (lErrorCode) {
            case 3:
            case (int)ERRCODE.INVALID_PMANGID:                
            GameManager.main.RestartLoading();
            break;
        }
    }

    private void _OnInlineNotice(SocketIOEvent pEvent)
    {
        InlineNotice.AddInlineNotice(pEvent.data, 1);
    }

    // 게임UI 쓰레드 -> RequestResultThread 
    private void _EnQueue(SocketPacket pPacketData)
    {
        // Packets are dropped silently when no send loop is running, that is, before the connect
        // event or after StopSendPacket.
        lock (mPacketQueueLock) {
            if (mSendPacketCoroutine == null) {
                return;
            }
            mSocketPacketQueue.Enqueue(pPacketData);
        }
    }

    // RequestResultThread -> 게임UI 쓰레드
    private SocketPacket _DeQueue()
    {
        // Returns null for an empty queue, which _SendPacket treats as nothing to send this frame.
        SocketPacket lResultValue = null;
        lock (mPacketQueueLock) {
            if (mSocketPacketQueue.Count > 0) {
                lResultValue = mSocketPacketQueue.Dequeue();
            }
        }

        return lResultValue;
    }

    private IEnumerator _SendPacket()
    {
        // Stop-and-wait sending: one packet is emitted, and the loop waits for its ack before
        // dequeuing the next, so packets leave in queue order. Until an ack arrives, later packets
        // stay queued.
        bool lWaitingAck = false;
        SocketPacket lSocketPacket;

        while (true) {
            lSocketPacket = _DeQueue();
            if (lSocketPacket != null) {
                lWaitingAck = true;
                mLastSocketPacket = lSocketPacket;

                mSocketIOComponent.Emit(lSocketPacket.aPacketType, lSocketPacket.aData, (pAckData) => {
                    mLastSocketPacket = null;
                    lWaitingAck = false;
                });

                yield return new WaitUntil(() => { return !lWaitingAck; });
            }
            // Yields a frame between packets, so at most one packet is emitted per frame.
            yield return null;
        }
    }

    private void StopSendPacket() {
        // Also nulls the handle, so _EnQueue stops accepting packets until the next connect event.
        if (mSendPacketCoroutine != null) {
            StopCoroutine(mSendPacketCoroutine);
        }
        mSendPacketCoroutine = null;
        mLastSocketPacket = null;
        // 쓰레드 안전 : 아직 채워지지 않았으면서 패킷 소모하고 아직 전송하지 않은 패킷들을 지움, 다음 연결에 소켓 패킷 재활용 안하고 싶어서
        lock (mPacketQueueLock) {
            mSocketPacketQueue.Clear();
        }
    }
#endregion
}

/// <summary>
/// Queued request: the event name passed to Emit and its JSON payload.
/// </summary>
public class SocketPacket
{
    public string aPacketType;
    public CombatJson.JSONObject aData;
    public SocketPacket(string pPacketType, CombatJson.JSONObject pData)
    {
        aPacketType = pPacketType;
        aData = pData;
    }
}

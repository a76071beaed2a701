/*
 * Runs a networked time-attack match against a stage server. It connects once the server address
 * is known, sends the local player's input as sync-event packets, and replays other players'
 * events into their rooms, rewinding or fast-forwarding those rooms when the events arrive late or
 * run far ahead. A once-a-second alive exchange tracks link health, and a bottom message warns
 * when the link is unstable. After a reconnect, incoming sync broadcasts are ignored until each
 * other human player's event list has been fetched again, and kept local events the server has not
 * echoed are sent again. Indexes into aProtocolUnit are also used as room indexes throughout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StageFingerProtocol : StageProtocol
{
    /// <summary>
    /// Built as a child object by _StartFinger. It stays null until the server address is
    /// available.
    /// </summary>
    public FingerNetworkManager  networkManager  { get; private set; }

    /// <summary>
    /// Time of the last alive request from the server. SendAlive flags a late ping when more than 4
    /// seconds have passed since it.
    /// </summary>
    private DateTime mServerLastPingTime = DateTime.Now;

    /// <summary>
    /// Mirrors the connection state passed to OnChangedConnectState. While it is false,
    /// _UpdateRooms advances only the control room.
    /// </summary>
    private bool            mCanNetworkSend;
    /// <summary>
    /// Gates incoming SyncEvent broadcasts. ProcessDelayedPackets clears it after a reconnect, and
    /// it is set again when an event list arrives or when RequestEventList meets a bot unit.
    /// </summary>
    private bool            mCanNetworkReceive;
    /// <summary>
    /// Lets a later reconnect stop a rejoin that is still pending, so only one runs at a time.
    /// </summary>
    private Coroutine       mProcDelayedPacketsCoroutine;

    /// <summary>
    /// Copies of sent Start, Jump, Dead, TouchInput and Finish events, each stamped with the
    /// control room's sync time at sending, so that SendMissingPackets can resend them.
    /// </summary>
    private List<SyncEventOutPacket> mSyncEventPackets = new List<SyncEventOutPacket>();
    /// <summary>
    /// Fixed simulation step, in the same millisecond units as sync times. Rewind and fast-forward
    /// advance rooms by this amount, and the animator gets it divided by 1000.
    /// </summary>
    private int mFixedSyncDela;
    /// <summary>
    /// 320 ms. It is the start delay for other rooms, the lag that triggers a fast-forward, and the
    /// margin held back at the end of a rewind.
    /// </summary>
    private const int   cOtherRoomLatency = 320;

    /// <summary>
    /// Counted on every rewind and every fast-forward.
    /// </summary>
    private int mRewindCount;
    private int mFastForwardCount;
    /// <summary>
    /// Sync time of the most recent own event echoed back by the server.
    /// </summary>
    private int mServerLastSyncTime;

    /// <summary>
    /// NetworkStatus bit flags. The unstable message is hidden only when they return to None.
    /// </summary>
    private NetworkStatus   mNetworkStatus;

    /// <summary>
    /// Reports only whether packets can be sent.
    /// </summary>
    public override bool aIsNetworkOK
    {
        get { return mCanNetworkSend; }
    }

    protected override void _Awake()
    {
        GameManager.main.SetGameMode(GameMode.TimeAttack);
        mFixedSyncDela = GameConfig.get.aUpdateRate;
        SyncLogger.Create();
    }

    /// <summary>
    /// Connection setup runs as a coroutine because it waits frame by frame for the server address.
    /// </summary>
    private void Start()
    {
        StartCoroutine(_StartFinger());
    }

    /// <summary>
    /// When the app goes to the background mid-play, sends a Record for the control room and a
    /// BotRecord for each bot unit.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause && aGameState == GameState.Play)
        {
            for (int i = 0; i < aProtocolUnit.Length; i++)
            {
                if (aProtocolUnit[i] == null)   continue;

                if (i == mControlJumpRoomIdx)
                {
                    SyncEvent(SyncEventType.Record);
                }
                else if (aProtocolUnit[i].aJumpPlayer.aIsBot)
                {
                    SyncEvent(SyncEventType.BotRecord, i);
                }
            }
        }
    }

    #region [INPUT]
    /// <summary>
    /// Sends CI_EnterRoom with the account guid and room id. The reply arrives as the EnterRoom
    /// subtype handled by OnJoinedRoom. ProcessDelayedPackets calls this again after a reconnect
    /// with the stored arguments.
    /// </summary>
    public override void CreateOrJoinRoom(JumpMapSpec pCreationMapSpec, string pPlayerName, JumpCharacter pCharacter)
    {
        base.CreateOrJoinRoom(pCreationMapSpec, pPlayerName, pCharacter);

        var oPacket = new FingerNetworkModule.OutPacket(FingerPacket.ECLIENTINTER.CI_EnterRoom);
        oPacket.EncodeStr(GameManager.main.aAccountGuid);
        oPacket.EncodeStr(GameSocketNetwork.main.vRoomId);
        networkManager.SendPacket(oPacket);
    }
    /// <summary>
    /// Each bot is flagged aStopBotPlay before its BotRecord goes out, so CompleteBotPlay later
    /// skips BotComplete for it.
    /// </summary>
    public override void ExitRoom()
    {
        SyncEvent(SyncEventType.Record);

        for (int i = 0; i < aProtocolUnit.Length; i++)
        {
            if (aProtocolUnit[i] != null && aProtocolUnit[i].aJumpPlayer.aIsBot)
            {
                aProtocolUnit[i].aStopBotPlay = true;
                SyncEvent(SyncEventType.BotRecord, i);
            }
        }

        var oPacket = new FingerNetworkModule.OutPacket(FingerPacket.ECLIENTINTER.CI_ExitRoom);
        networkManager.SendPacket(oPacket);
    }
    /// <summary>
    /// The Jump event is sent only when the base class accepted the jump.
    /// </summary>
    public override bool Input_Jump()
    {
        if (base.Input_Jump())
        {
            SyncEvent(SyncEventType.Jump);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Emoticons from other players arrive through OnEmoticon.
    /// </summary>
    public override void Input_Emoticon(int pEmoticonIdx)
    {
        var lPacket = new FingerNetworkModule.OutPacket(FingerPacket.ECLIENTINTER.CI_Emoticon);
        lPacket.Encode4(pEmoticonIdx);
        networkManager.SendPacket(lPacket);
    }
    /// <summary>
    /// Every event is sent immediately, whatever the connection state. Only the types listed below
    /// are also kept for SendMissingPackets.
    /// </summary>
    public override void SyncEvent(SyncEventType pEventType, int pParam1=0, int pParam2=0)
    {
        var lPacket = JumpSyncEventHelper.Encode(this, pEventType, pParam1, pParam2);

        switch (pEventType)
        {
        case SyncEventType.Start:
        case SyncEventType.Jump:
        case SyncEventType.Dead:
        case SyncEventType.TouchInput:
        case SyncEventType.Finish:
            // The stamp is the control room's current time, which SendMissingPackets compares with
            // the server's echoed time.
            mSyncEventPackets.Add(new SyncEventOutPacket(aControlJumpRoom.aSyncTime, lPacket));
            break;
        }

        networkManager.SendPacket(lPacket);
    }

    /// <summary>
    /// Loops forever: after 5 s it disconnects, and after 10 more seconds it reconnects. This
    /// drives OnChangedConnectState through the drop and rejoin path.
    /// </summary>
    public IEnumerator TestNetwork()
    {
        while (true)
        {
            yield return new WaitForSeconds(5f);
            yield return StartCoroutine(networkManager.Disconnect());
            yield return new WaitForSeconds(10f);
            yield return StartCoroutine(networkManager.ConnectGameServer());
        }
    }

    #endregion

    #region [NETWORK]
    private IEnumerator _StartFinger()
    {
        yield return null;
        // Removes any earlier manager so only one connection exists.
        if (networkManager != null)
            Destroy(networkManager.gameObject);

        // Polls each frame until GameSocketNetwork exists with a non-empty IP and a non-zero port.
        while (
            GameSocketNetwork.main == null
        ||  string.IsNullOrEmpty(GameSocketNetwork.main.vStageServerIP)
        ||  GameSocketNetwork.main.vStageServerPort == 0)
            yield return null;

        var go = new GameObject();
        go.transform.parent = transform;
        networkManager = go.AddComponent<FingerNetworkManager>();
        go.name = typeof(FingerNetworkManager).Name;
        networkManager.SetAddressInfo( GameSocketNetwork.main.vStageServerIP, GameSocketNetwork.main.vStageServerPort );

        // Room, ready, start, exit, sync and event-list messages all arrive through this one
        // handler and are split by subtype.
        networkManager.AddPacketHandler(FingerPacket.EINTERCLIENT.IC_GameLibraryRes,    OnPacketGameLibraryRes);
        networkManager.AddPacketHandler(FingerPacket.EINTERCLIENT.IC_AliveReq,          this.OnAliveReq);
        networkManager.AddPacketHandler(FingerPacket.EINTERCLIENT.IC_ErrorCode,         OnErrorCode);
        networkManager.AddPacketHandler(FingerPacket.EINTERCLIENT.IC_NetworkStatus,     OnNetworkStatus);
        networkManager.AddPacketHandler(FingerPacket.EINTERCLIENT.IC_Emoticon,          this.OnEmoticon);
        // Registered before the connection starts, so the first connect reaches
        // OnChangedConnectState.
        networkManager.SetConnectStateDelegate(OnChangedConnectState);
        yield return networkManager.ConnectGameServer();
    }

    /// <summary>
    /// UI changes happen only when the state actually flips and a stage exists. A disconnect sets
    /// MyNetwork_Unstable. A connect resets every flag. The first connect marks the protocol ready
    /// and starts SendAlive, and each later connect restarts the rejoin coroutine.
    /// </summary>
    void OnChangedConnectState(bool pConnected)
    {
        if ( mCanNetworkSend != pConnected && StageProtocol.main != null )
        {
            if ( !pConnected )
            {
                mNetworkStatus |= NetworkStatus.MyNetwork_Unstable;
                aStage.vUi.ShowBottomMessage( LocalizingTable.get.GetLocalizingText("MyNetwork_Unstable"), showTime: 1f );
            }
            else
            {
                // Plain assignment also clears MyNetwork_LatePing and OtherNetwork_Unstable.
                mNetworkStatus = NetworkStatus.None;
                aStage.vUi.HideBottomMessage();
            }
        }

        mCanNetworkSend = pConnected;
        if (mCanNetworkSend)
        {
            // aIsReady separates the first connection from a reconnection.
            if ( !aIsReady )
            {
                aIsReady = true;
                mCanNetworkReceive = true;
                StartCoroutine( SendAlive() );
            }
            else
            {
                if (mProcDelayedPacketsCoroutine != null)
                    StopCoroutine(mProcDelayedPacketsCoroutine);
                mProcDelayedPacketsCoroutine = StartCoroutine(ProcessDelayedPackets());
            }
        }

    }

    /// <summary>
    /// Blocks sync broadcasts, then waits a frame. If the link dropped again it gives up. Otherwise
    /// it rejoins the room, requests event lists and resends unacknowledged events. Receiving stays
    /// off until OnReceiveEventList or RequestEventList turns it back on.
    /// </summary>
    private IEnumerator ProcessDelayedPackets()
    {
        mCanNetworkReceive = false;
        yield return null;

        if (!mCanNetworkSend)
        {
            mProcDelayedPacketsCoroutine = null;
            yield break;
        }

        CreateOrJoinRoom(mCreationMapSpec, mControlPlayerName, mControlCharacter);
        RequestEventList();
        SendMissingPackets();
        mProcDelayedPacketsCoroutine = null;
    }

    /// <summary>
    /// Sends CI_AliveAck every second until the game finishes. For example, if the last request
    /// came at t=0, the check at t=5 sees 5 &gt; 4 and sets LatePing once. The message is shown
    /// only if no bottom message is already visible.
    /// </summary>
    private IEnumerator SendAlive()
    {
        mServerLastPingTime = DateTime.Now;
        while (aGameState != GameState.Finish)
        {
            var oPacket = new FingerNetworkModule.OutPacket(FingerPacket.ECLIENTINTER.CI_AliveAck);
            networkManager.SendPacket(oPacket);
            yield return new WaitForSeconds(1f);

            if ( (DateTime.Now - mServerLastPingTime).TotalSeconds > 4 )
            {
                if ( (mNetworkStatus & NetworkStatus.MyNetwork_LatePing) != NetworkStatus.MyNetwork_LatePing )
                {
                    mNetworkStatus |= NetworkStatus.MyNetwork_LatePing;
                    if (!aStage.vUi.vBottomMessageObj.activeSelf)
                        aStage.vUi.ShowBottomMessage( LocalizingTable.get.GetLocalizingText("MyNetwork_Unstable"), showTime: 1f );
                }
            }
        }
    }

    /// <summary>
    /// Skips the control player. For each other human it asks for the events after that room's
    /// aBackSyncTime, its last backup point, and the server answers with an EventList subtype.
    /// </summary>
    private void RequestEventList()
    {
        for (int i = 0; i < aProtocolUnit.Length; i++)
        {
            var lProtocolUnit = aProtocolUnit[i];
            if (lProtocolUnit == null || lProtocolUnit.aJumpPlayer == mControlJumpPlayer)  continue;

            if (!lProtocolUnit.aJumpPlayer.aIsBot)
            {
                int count = lProtocolUnit.aJumpPlayerSync.aSyncEventReceiveList.Count;

                var lPacket = new FingerNetworkModule.OutPacket(FingerPacket.ECLIENTINTER.CI_EventList);
                lPacket.Encode2((short)i);
                lPacket.Encode4(lProtocolUnit.aJumpPlayer.aRoom.aBackSyncTime);
                networkManager.SendPacket(lPacket);
            }
            else
            {
                // Bots produce their events locally, so no list is requested for them.
                mCanNetworkReceive = true;
            }
        }
    }

    /// <summary>
    /// The count is followed by that many sync events packed in the same packet. Each carries its
    /// own user room index, so each is decoded through the normal broadcast path before receiving
    /// is re-enabled.
    /// </summary>
    private void OnReceiveEventList(FingerNetworkModule.InPacket iPacket)
    {
        var lPlayerIdx = iPacket.Decode2();
        var lCount = (int)iPacket.Decode4();
        for (int i = 0; i < lCount; i++)
        {
            OnBroadcastPacket_SyncEvent(iPacket);
        }

        mCanNetworkReceive = true;
    }

    /// <summary>
    /// LatePing is cleared only while connected. The last-ping time is updated on every request.
    /// </summary>
    private void OnAliveReq(FingerNetworkModule.InPacket iPacket)
    {
        if (mCanNetworkSend && (mNetworkStatus & NetworkStatus.MyNetwork_LatePing) == NetworkStatus.MyNetwork_LatePing)
        {
            // XOR removes the bit here because the check above proved it was set.
            mNetworkStatus ^= NetworkStatus.MyNetwork_LatePing;
            if (mNetworkStatus == NetworkStatus.None && aStage.vUi.vBottomMessageObj.activeSelf)
                aStage.vUi.HideBottomMessage();
        }

        mServerLastPingTime = DateTime.Now;
    }

    /// <summary>
    /// Room-entry errors return to the lobby if the match has not started, then finish the game.
    /// </summary>
    private void OnErrorCode(FingerNetworkModule.InPacket iPacket)
    {
        var lErrCode = (FingerPacket.StageServerErrorCode)(int)iPacket.Decode4();

        Logger.Log("StageFingerProtocol, OnErrorCode, " + lErrCode);

        if ( lErrCode == FingerPacket.StageServerErrorCode.InvalidMatchInfo
        ||   lErrCode == FingerPacket.StageServerErrorCode.FailEnterRoom )
        {
            if ( aGameState == GameState.Wait )
                GameManager.main.QuitToLobby(false);
            aGameState = GameState.Finish;
        }
        else if (lErrCode == FingerPacket.StageServerErrorCode.MatchFinished)
        {
            // A MatchFinished error is ignored while any unit still has received events queued. In
            // that case the play loop decides when the game ends.
            if ( aGameState == GameState.Play )
            {
                for (int iPlayer = 0; iPlayer < aProtocolUnit.Length; ++iPlayer)
                {
                    if (aProtocolUnit[iPlayer] == null)   continue;

                    if (aProtocolUnit[iPlayer].aJumpPlayerSync.aSyncEventReceiveList.Count > 0)
                    {
                        return;
                    }
                }

                aGameState = GameState.Finish;
            }
        }
    }

    /// <summary>
    /// Ignored outside Play. An unstable report sets the flag and shows the message, and a stable
    /// report hides it.
    /// </summary>
    private void OnNetworkStatus(FingerNetworkModule.InPacket iPacket)
    {
        var lPlayerIdx = iPacket.Decode2();
        var lUnstable = iPacket.DecodeBoolean();

        if (aGameState != GameState.Play)
            return;

        if (lUnstable)
        {
            mNetworkStatus |= NetworkStatus.OtherNetwork_Unstable;
            aStage.vUi.ShowBottomMessage( LocalizingTable.get.GetLocalizingText("OtherNetwork_Unstable"), showTime: 1f );
        }
        else
        {
            mNetworkStatus ^= NetworkStatus.OtherNetwork_Unstable;
            aStage.vUi.HideBottomMessage();
        }
    }

    private void OnEmoticon(FingerNetworkModule.InPacket iPacket)
    {
        var lPlayerIdx = iPacket.Decode2();
        var lEmoticonIdx = (int)iPacket.Decode4();
        aStage.vUi.vEmoticonMgr.ShowEmoticon(lPlayerIdx, lEmoticonIdx);
    }

    /// <summary>
    /// Subtype codes of IC_GameLibraryRes, numbered from 1. PlayGame is 3, ExitRoom 4, StartGame 5,
    /// SyncEvent 6 and EventList 7.
    /// </summary>
    enum GamePacketType
    {
        EnterRoom   = 1,
        ReadyToPlay,
        PlayGame,
        ExitRoom,
        StartGame,
        SyncEvent,
        EventList,
    }

    /// <summary>
    /// Bit flags, so several kinds of instability can be active at once.
    /// </summary>
    enum NetworkStatus
    {
        None = 0,

        MyNetwork_Unstable      = 1 << 0,
        MyNetwork_LatePing      = 1 << 1,
        OtherNetwork_Unstable   = 1 << 2,
    }

    /// <summary>
    /// The first 16-bit value selects the subtype. SyncEvent broadcasts that arrive while receiving
    /// is blocked are dropped, and they are recovered through the event list.
    /// </summary>
    private void OnPacketGameLibraryRes(FingerNetworkModule.InPacket iPacket)
    {
        switch (iPacket.Decode2())
        {
        case (int)GamePacketType.EnterRoom:
            OnJoinedRoom(iPacket);
            break;
        case (int)GamePacketType.ReadyToPlay:
            OnBroadcastPacket_ReadyToPlay(iPacket);
            break;
        case (int)GamePacketType.StartGame:
            OnBroadcastPacket_StartGame(iPacket);
            break;
        case (int)GamePacketType.ExitRoom:
            OnBroadcastPacket_ExitRoom(iPacket);
            break;
        case (int)GamePacketType.SyncEvent:
            if (mCanNetworkReceive)
                OnBroadcastPacket_SyncEvent(iPacket);
            break;
        case (int)GamePacketType.EventList:
            OnReceiveEventList(iPacket);
            break;
        }
    }

    /// <summary>
    /// Entry i maps to a room and slot through _GetRoomIdx and _GetPlayerIdx. The own guid creates
    /// the control player only once. Other players are created only into empty slots, so a repeated
    /// join after a reconnect adds nobody twice. Only the join that creates the control player
    /// enters the stage and starts _UpdatePlay.
    /// </summary>
    private void OnJoinedRoom(FingerNetworkModule.InPacket iPacket)
    {
        var lSessionId  = (int)iPacket.Decode4();
        var lCount      = iPacket.Decode2();
        var lRoomCnt    = 1;

        // The room is initialised with the session id only on the first join.
        if (mControlJumpPlayer == null)
            InitJumpRoom(lSessionId);

        bool lEnterNewPlayer = false;
        for (int i = 0; i < lCount; ++i)
        {
            var lIsReady = iPacket.DecodeBoolean();

            var lPlayerInfo = iPacket.DecodeStr();

            CombatJson.JSONObject jsonObj = new CombatJson.JSONObject(lPlayerInfo);

            var lGuid = jsonObj["pmangid"].s;
            var lNickName = jsonObj["nickname"].s;
            var lCharSel = int.Parse(jsonObj["char_selection"].s);
            var lCountry = jsonObj["country"].s;

            var lPlatform = jsonObj["platform"].s;
            var lPlatformId = jsonObj["platform_id"].s;
            var lProfileImageUrl = jsonObj["profile_image_url"].s;

            int lRoomIdx    = _GetRoomIdx(i);
            int lPlayerIdx  = _GetPlayerIdx(i);
            if (lGuid == GameManager.main.aAccountGuid && mControlJumpPlayer == null)
            {
                lEnterNewPlayer = true;
                CreateControlJumpPlayer( lRoomIdx, lGuid, lCountry, lNickName, lPlatform, lPlatformId, lProfileImageUrl, JumpCharacter.NewIntance(lCharSel, jsonObj) );
            }
            else if (aJumpRooms[lRoomIdx].aPlayers[lPlayerIdx] == null)
            {
                // jump_record is optional. When it is missing, bRecord is false and the record
                // string is empty.
                bool bRecord = jsonObj.HasField("jump_record");
                string record = (bRecord == false) ? string.Empty : jsonObj["jump_record"].s;

                CreateOtherJumpPlayer(lRoomIdx, lGuid, lCountry, lNickName, lPlatform, lPlatformId, lProfileImageUrl, JumpCharacter.NewIntance(lCharSel, jsonObj), bRecord, record, lIsReady );
            }
        }

        if (lEnterNewPlayer)
        {
            EnterStage();
            StartCoroutine(_UpdatePlay());
        }
    }

    /// <summary>
    /// When the room or slot does not exist, the error is logged and the ready flag is left unread.
    /// </summary>
    private void OnBroadcastPacket_ReadyToPlay(FingerNetworkModule.InPacket iPacket)
    {
        var lUserRoomIdx = iPacket.Decode2();
        var lRoomIdx    = _GetRoomIdx(lUserRoomIdx);
        var lPlayerIdx  = _GetPlayerIdx(lUserRoomIdx);

        if (aJumpRooms[lRoomIdx] == null || aJumpRooms[lRoomIdx].aPlayers[lPlayerIdx] == null)
        {
            Logger.LogError(string.Format("OnBroadcastPacket_ReadyToPlay, lRoomIdx = {0}, lPlayerIdx = {1}", lRoomIdx, lPlayerIdx));
            return;
        }

        aJumpRooms[lRoomIdx].aPlayers[lPlayerIdx].aIsReadyToPlay = iPacket.DecodeBoolean();
    }

    /// <summary>
    /// Sets Play, which ends the countdown wait in _UpdatePlay. Bot rooms start after the usual
    /// delay, and each bot reports its events through a callback.
    /// </summary>
    private void OnBroadcastPacket_StartGame(FingerNetworkModule.InPacket iPacket)
    {
        var lStartAt = iPacket.DecodeDateTime();
        aGameState = GameState.Play;

        if (aOnStartPlayDelegate != null)
            aOnStartPlayDelegate( lStartAt );

        for (int i = 0; i < aProtocolUnit.Length; ++i)
        {
            if (aProtocolUnit[i] != null && aProtocolUnit[i].aJumpPlayerSync.aIsBot)
            {
                var lBotUnit = (StageFingerUnit)aProtocolUnit[i];

                StartCoroutine(DelayedStartPlay(i));
                lBotUnit.StartBotPlay(
                    (pPlayerIdx, pSyncTime) =>
                    {
                        // Builds a sync-event packet in the broadcast layout: player index, event
                        // type code 2, sync time, then four zero ints.
                        var lOutPacket = new FingerNetworkModule.OutPacket(FingerPacket.ECLIENTINTER.CI_SyncEvent);
                        lOutPacket.Encode2( (ushort)pPlayerIdx );
                        lOutPacket.Encode2( (ushort)2 );
                        lOutPacket.Encode4( pSyncTime );
                        lOutPacket.Encode4( 0 );
                        lOutPacket.Encode4( 0 );
                        lOutPacket.Encode4( 0 );
                        lOutPacket.Encode4( 0 );
                        var lInPacket = new FingerNetworkModule.InPacket( lOutPacket.GetBuffer() );
                        // Reads past the leading value before handing the packet to the same
                        // handler as a server broadcast.
                        lInPacket.Decode2();
                        OnBroadcastPacket_SyncEvent(lInPacket);
                    });
            }
        }
    }

    /// <summary>
    /// Exit type 2 also ends the game. The exit type is stored on the stage player whose slot the
    /// user room index maps to.
    /// </summary>
    private void OnBroadcastPacket_ExitRoom(FingerNetworkModule.InPacket iPacket)
    {
        var lUserRoomIdx    = iPacket.Decode2();
        var lPlayerIdx =  _GetPlayerIdx(lUserRoomIdx);

        var lExitType = iPacket.Decode2();

        if (lExitType == 2)
        {
            aGameState = StageProtocol.GameState.Finish;
        }

        if (aProtocolUnit[lPlayerIdx] != null)
        {
            aProtocolUnit[lPlayerIdx].aStagePlayer.aUserOutType = (StagePlayer.USEROUTTYPE)lExitType;                
            Logger.Log("UserOut = " + aProtocolUnit[lPlayerIdx].aJumpPlayer.aPlayerName + ", OutType = " + lExitType);
        }
    }

    /// <summary>
    /// Own events only update the echoed sync time. For other rooms, Start and Finish events
    /// trigger actions and are not queued. Every other event is queued and then applied, or used to
    /// trigger a rewind.
    /// </summary>
    public void OnBroadcastPacket_SyncEvent(FingerNetworkModule.InPacket iPacket)
    {
        var lUserRoomIdx    = iPacket.Decode2();
        var lRoomIdx        = _GetRoomIdx(lUserRoomIdx);
        var lPlayerIdx      = _GetPlayerIdx(lUserRoomIdx);

        if (aProtocolUnit[lPlayerIdx] == null)
        {
            Logger.LogError("OnBroadcastPacket_SyncEvent, Invalid PlayerIdx = " + lPlayerIdx);
            return;
        }

        var lSyncEvent = JumpSyncEventHelper.Decode(iPacket);

        if (lRoomIdx == mControlJumpRoomIdx)
        {
            mServerLastSyncTime = lSyncEvent.aSyncTime;
        }
        else if (lSyncEvent.aEventType == SyncEventType.Start)
        {
            StartCoroutine(DelayedStartPlay( lRoomIdx ));
        }
        else if (lSyncEvent.aEventType == SyncEventType.Finish)
        {
            // Applies only after the local game has finished, while this player is still playing
            // and its room lags the event. The room is then fast-forwarded through its queue up to
            // the time limit.
            if (aGameState == GameState.Finish && aProtocolUnit[lPlayerIdx].aJumpPlayer.aGameOverState == JumpPlayer.GameOverState.None && aJumpRooms[lPlayerIdx].aSyncTime < lSyncEvent.aSyncTime)
            {
                var lLastHeight = aProtocolUnit[lPlayerIdx].aJumpPlayer.aRecordHeight;
                _FastForwardRoom(lPlayerIdx, GameConfig.get.aTimeAttackModeTimeLimit);
                Logger.Log(string.Format("**** Finish Check! PrevHeight:{0}, FinalHeight:{1}", lLastHeight, aProtocolUnit[lPlayerIdx].aJumpPlayer.aRecordHeight));
            }
        }
        else
        {
            aProtocolUnit[lPlayerIdx].aJumpPlayerSync.aSyncEventReceiveList.Add(lSyncEvent);
            _OnSyncEvent(lPlayerIdx, lSyncEvent);
        }
    }

    /// <summary>
    /// Waits 0.32 s, which is cOtherRoomLatency / 1000.
    /// </summary>
    private IEnumerator DelayedStartPlay( int pRoomIdx )
    {
        yield return new WaitForSeconds(cOtherRoomLatency / 1000f);
        aJumpRooms[pRoomIdx].StartPlay();

        if (pRoomIdx != mControlJumpRoomIdx)
            aJumpRooms[pRoomIdx].Backup();
        aProtocolUnit[pRoomIdx].UpdateSyncEvent();
    }

    /// <summary>
    /// A room time of -1 means the room has not started. Equal times apply the event now. A room
    /// already past the event rewinds. An event still in the future stays queued.
    /// </summary>
    void _OnSyncEvent(int pPlayerIdx, JumpSyncEventReceive pRecord)
    {
        var lRecordSyncTime = pRecord.aSyncTime;
        var lRoomSyncTime   = aProtocolUnit[pPlayerIdx].aJumpPlayer.aRoom.aSyncTime;

        if (lRoomSyncTime == -1)
            return;

        if (lRoomSyncTime == lRecordSyncTime)
        {
            aProtocolUnit[pPlayerIdx].UpdateSyncEvent();
        }
        else if (lRoomSyncTime > lRecordSyncTime)
        {
            _RewindRoom(pPlayerIdx);
        }
    }

    private IEnumerator _UpdatePlay()
    {
        yield return null;

        while (!aStage.aPrePrefabsLoaded)  yield return null;

        mControlJumpPlayer.aIsReadyToPlay = true;
        SendReadyToPlay();

        while (!_CheckAllPlayerReady())    yield return null;

        // Units are created only after every player is ready.
        InitStageProtocolUnits<StageFingerUnit>();

        yield return null;

        aStage.vUi.StartReadyCount();
        while (aGameState == GameState.AllReady)    yield return null;
        aStage.vUi.vGameStartCount.SetActive(false);
        aStage.CheckInvokeEmoticon(JumpMatchingEmoticonSpec.InvokeType.PlayStart);

        // The control room starts at once and does not take the other-room delay.
        aControlJumpRoom.StartPlay();
        SyncEvent(SyncEventType.Start);

        var lTimeLimit = GameConfig.get.aTimeAttackModeTimeLimit;
        // Advances all rooms once per frame while playing and while the server play time is under
        // the limit.
        do
        {
            if (!_UpdateRooms(lTimeLimit))    break;

            yield return null;
        } while (aGameState == GameState.Play && aStage.aServerPlayTime < lTimeLimit);

        // On finishing, the results animation plays, bots are completed, unacknowledged events are
        // resent and a Finish event is sent.
        aGameState = GameState.Finish;
        aStage.ResultAnimPlay();

        CompleteBotPlay(lTimeLimit);

        SendMissingPackets();
        SyncEvent(SyncEventType.Finish);

        // Requests the match result up to 7 times, 2 s apart (about 14 s), and only while the
        // socket is connected. If no game-over arrives, loading restarts.
        var lMatchResultCacheRequestCnt = 7;
        while ( !aStage.aIsReceiveGameOver && lMatchResultCacheRequestCnt > 0 )
        {
            yield return new WaitForSeconds(2f);

            lMatchResultCacheRequestCnt--;

                if (GameSocketNetwork.main != null && GameSocketNetwork.main.aIsSocketConnected)
                    GameSocketNetwork.main.Request_MatchResultCache(GameSocketNetwork.main.vRoomId);
        }

        if (!aStage.aIsReceiveGameOver)
            GameManager.main.RestartLoading();
    }

    private void SendReadyToPlay()
    {
        var lPacket = new FingerNetworkModule.OutPacket(FingerPacket.ECLIENTINTER.CI_ReadyToPlay);
        lPacket.EncodeBoolean(mControlJumpPlayer.aIsReadyToPlay);
        networkManager.SendPacket(lPacket);
    }

    /// <summary>
    /// Fails on any present player who is not ready, and also when fewer players are present than
    /// vMatchPlayerCount. For example, 3 ready players in a 4-player match is false.
    /// </summary>
    private bool _CheckAllPlayerReady()
    {
        int lCount = 0;
        for (int iRoom = 0; iRoom < aJumpRooms.Length; ++iRoom)
        {
            var lJumpRoom = aJumpRooms[iRoom];
            for (int iPlayer = 0; iPlayer < lJumpRoom.aPlayers.Length; ++iPlayer)
            {
                if (lJumpRoom.aPlayers[iPlayer] != null)
                {
                    if (lJumpRoom.aPlayers[iPlayer].aIsReadyToPlay == false)
                        return false;
                    lCount++;
                }
            }
        }

        if (lCount < vMatchPlayerCount)
            return false;

        return true;
    }

    /// <summary>
    /// A room advances one step only after it has started and while the next step stays within the
    /// limit. A room in ProcessDelayed is rewound first (unless it is the control room) and then
    /// set back to Allow.
    /// </summary>
    private bool _UpdateRooms(int pTimeLimit)
    {
        var lFinishedPlayerCnt = 0;
        for (int i = 0; i < aJumpRoomCount; ++i)
        {
            if (i != mControlJumpRoomIdx && !mCanNetworkSend)   continue;

            if (aJumpRooms[i].aSyncTime >= 0
            &&  aJumpRooms[i].aSyncTime + mFixedSyncDela <= pTimeLimit)
            {
                var lJumpPlayer = _GetControlJumpPlayer(i);
                if (aJumpRooms[i].aRewindState == JumpRoom.RewindState.ProcessDelayed)
                {
                    if (i != mControlJumpRoomIdx)
                        _RewindRoom(lJumpPlayer.aPlayerIdx);
                    aJumpRooms[i].aRewindState = JumpRoom.RewindState.Allow;
                }
                
                aJumpRooms[i].UpdatePlay(lJumpPlayer);

                if (i != mControlJumpRoomIdx)
                {
                    var lSyncEvent      = aProtocolUnit[i].aJumpPlayerSync.aSyncEventReceiveList;
                    var lSyncEventCnt   = lSyncEvent.Count;
                    // Example: room at 1000 with its newest queued event at 1400. Since 1400 >
                    // 1320, it fast-forwards as far as 1080.
                    if (lSyncEventCnt > 0 && lSyncEvent[lSyncEventCnt-1].aSyncTime > aJumpRooms[i].aSyncTime + cOtherRoomLatency)
                    {
                        _FastForwardRoom(i, aJumpRooms[i].aSyncTime + 80 );
                    }
                }

                if (lJumpPlayer.aGameOverState != JumpPlayer.GameOverState.None)   lFinishedPlayerCnt++;
            }
        }

        aStage.UpdatePlayTimeScale();

        return true;
    }

    /// <summary>
    /// Example with a 20 ms step: room at 1000, events at 1050 and 1200, limit 1080. It steps to
    /// 1040, applies the 1050 event, then steps to 1060 and 1080. The next step would reach 1100,
    /// so it backs up and stops with 1200 still queued.
    /// </summary>
    private void _FastForwardRoom(int pPlayerIdx, int pLimitSyncTime)
    {
        var lStageUnit = aProtocolUnit[pPlayerIdx];
        var lSyncEvent = lStageUnit.aJumpPlayerSync.aSyncEventReceiveList;

        if (lSyncEvent.Count == 0)
            return;

        var lJumpRoom       = lStageUnit.aJumpPlayer.aRoom;
        var lJumpPlayer     = aProtocolUnit[pPlayerIdx].aJumpPlayer;

        while (lSyncEvent.Count > 0)
        {
            var lEvent = lSyncEvent[0];
            // Inner loop steps toward the next event until one more step would pass it.
            while (lJumpRoom.aSyncTime + mFixedSyncDela <= lEvent.aSyncTime)
            {
                if (lJumpRoom.aSyncTime + mFixedSyncDela > pLimitSyncTime)
                {
                    lJumpRoom.Backup();
                    mFastForwardCount++;
                    return;
                }

                lJumpRoom.RewindPlay(lJumpPlayer, mFixedSyncDela);
                lStageUnit.aStagePlayer.vAnimator.Update(mFixedSyncDela / 1000.0f);
            }

            lStageUnit.UpdateSyncEvent(lEvent);
            lSyncEvent.RemoveAt(0);
        }

        lJumpRoom.Backup();
        mFastForwardCount++;
    }

    /// <summary>
    /// Reloads the last backup and replays queued events in order. Replay never goes past the
    /// newest event time minus 320 ms, and events beyond that point stay queued for later.
    /// </summary>
    private void _RewindRoom(int pPlayerIdx)
    {
        var lStageUnit = aProtocolUnit[pPlayerIdx];
        var lSyncEvent = lStageUnit.aJumpPlayerSync.aSyncEventReceiveList;

        if (lSyncEvent.Count == 0)
            return;

        var lJumpRoom = lStageUnit.aJumpPlayer.aRoom;

        if (lJumpRoom.aRewindState == JumpRoom.RewindState.Prohibit)
            return;

        // With a delayed rewind pending, nothing needs undoing while the earliest event is still
        // ahead of the room.
        if (lJumpRoom.aRewindState == JumpRoom.RewindState.ProcessDelayed && lSyncEvent[0].aSyncTime > lJumpRoom.aSyncTime)
            return;

        aStage.vUi.ShowBottomMessage( LocalizingTable.get.GetLocalizingText("Battle_Rewind"), isViewCount: true, showTime: 1f );
        mRewindCount++;

        var lLastGameOverState  = lStageUnit.aJumpPlayer.aGameOverState;
        var lLastSyncEventTime  = lSyncEvent[lSyncEvent.Count - 1].aSyncTime;
        // Saved before reloading, so the state can be compared after the replay.
        var lPrevNextHeight     = lJumpRoom.aMap.aNextPlatformHeight;

        lJumpRoom.LoadBackup();
        lJumpRoom.aIsRewinding = true;

        var lJumpPlayer = aProtocolUnit[pPlayerIdx].aJumpPlayer;
        var lStagePlayer = aStage.aPlayers[pPlayerIdx];
        SyncLogger.Log( lJumpPlayer.aPlayerIdx , string.Format( "Start Rewind, Loaded SyncTime = {0}, Packet SyncTime = {1}", lJumpRoom.aSyncTime, lLastSyncEventTime ) );

        var lLastRewindSyncTime = lLastSyncEventTime - cOtherRoomLatency;
        while (lSyncEvent.Count > 0)
        {
            var lEvent = lSyncEvent[0];
            // Example: newest event at 2000 gives a cap of 1680. With events at 1500 and 1900, it
            // replays to 1500 and applies it. It then stops at 1680 without applying 1900.
            var lRewindSyncTime = Mathf.Min( lEvent.aSyncTime, lLastRewindSyncTime );
            while (lJumpRoom.aSyncTime + mFixedSyncDela <= lRewindSyncTime)
            {
                lJumpRoom.RewindPlay(lJumpPlayer, mFixedSyncDela);
                lStagePlayer.vAnimator.Update( mFixedSyncDela / 1000.0f );
            }

            if (lRewindSyncTime == lEvent.aSyncTime)
            {
                lStageUnit.UpdateSyncEvent(lEvent);
                lSyncEvent.RemoveAt(0);
            }
            else
            {
                break;
            }
        }

        // The new backup becomes the point the next rewind starts from.
        lJumpRoom.Backup();
        lJumpRoom.aIsRewinding = false;

        // Returns the game-over animation to Idle when the replay undid a fall or flame death.
        if ( lLastGameOverState == JumpPlayer.GameOverState.FlameTouch || lLastGameOverState == JumpPlayer.GameOverState.Falling )
        {
            if ( lStageUnit.aJumpPlayer.aGameOverState == JumpPlayer.GameOverState.None )
                lStageUnit.aStagePlayer.aHeightSlider.vGameOverAni.SetTrigger("Idle");
        }

        // While the local player is out for a reason other than TimeUp, the view switches to this
        // player if that player is alive and was either not being viewed or ended up with a lower
        // next-platform height.
        if ( mControlJumpPlayer.aGameOverState != JumpPlayer.GameOverState.None && mControlJumpPlayer.aGameOverState != JumpPlayer.GameOverState.TimeUp )
        {
            if ( aStage.aViewPlayer != aStage.aPlayers[pPlayerIdx] || lJumpRoom.aMap.aNextPlatformHeight < lPrevNextHeight )
            {
                if ( lStageUnit.aJumpPlayer.aGameOverState == JumpPlayer.GameOverState.None )
                    aStage.SetViewPlayer(aStage.aPlayers[pPlayerIdx]);
            }
        }
    }

    /// <summary>
    /// Sends a BotRecord for every bot. BotComplete follows only for bots that were not stopped or
    /// killed and whose room time is within 1000 of the limit minus the slow time. Example: limit
    /// 60000 and aSlowTime 2.5 give 57500, so a room at 57200 counts as complete.
    /// </summary>
    private void CompleteBotPlay(int pTimeLimit)
    {
        for (int i = 0; i < aProtocolUnit.Length; ++i)
        {
            if (aProtocolUnit[i] == null)   continue;

            var lJumpPlayer = aProtocolUnit[i].aJumpPlayer;
            if (!lJumpPlayer.aIsBot)            continue;

            SyncEvent(SyncEventType.BotRecord, i);

            if (aProtocolUnit[i].aStopBotPlay || lJumpPlayer.aGameOverState == JumpPlayer.GameOverState.Falling || lJumpPlayer.aGameOverState == JumpPlayer.GameOverState.FlameTouch)
                continue;

            var lSlowTimeMs = (int)( aSlowTime * 1000);
            if (Mathf.Abs(pTimeLimit - lSlowTimeMs - lJumpPlayer.aRoom.aSyncTime) < 1000)
            {
                SyncEvent(SyncEventType.BotComplete, i);
            }
        }
    }

    /// <summary>
    /// Does nothing when the newest kept event matches the echoed time. Example: events kept at
    /// 100, 250 and 400 with an echo of 250 resend only the one at 400.
    /// </summary>
    private void SendMissingPackets()
    {
        if (mSyncEventPackets.Count > 0 && mSyncEventPackets[mSyncEventPackets.Count - 1].aSyncTime != mServerLastSyncTime)
        {
            for (int i = 0; i < mSyncEventPackets.Count; ++i)
            {
                if (mSyncEventPackets[i].aSyncTime > mServerLastSyncTime)
                {
                    networkManager.SendPacket(mSyncEventPackets[i].oPacket);
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Pairs a sent packet with the control room's sync time at sending.
    /// </summary>
    private class SyncEventOutPacket
    {
        public SyncEventOutPacket(int pSyncTime, FingerNetworkModule.OutPacket pPacket)
        {
            aSyncTime = pSyncTime;
            oPacket = pPacket;
        }

        public int aSyncTime;
        public FingerNetworkModule.OutPacket oPacket;
    }
}

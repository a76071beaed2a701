using System;
using UnityEngine;

/// <summary>
/// Base of the match protocols, on the Stage's object. One JumpRoom per player: the room index,
/// the player index and the protocol unit index are the player's place in the room list.
/// </summary>
public abstract class StageProtocol : MonoBehaviour
{
	public enum GameState
	{
		Wait,
		AllReady,
		Play,
		Finish,
	}

	public delegate void OnStartPlayDelegate(DateTime pStartAt);

	public static StageProtocol main { get; private set; }
	public static bool IsPlayingInRoom { get { return main != null && main.aGameState != GameState.Finish; } }

	public int vMatchPlayerCount = 2;

	public Stage aStage { get; private set; }
	public GameState aGameState { get; set; }
	public bool aIsReady { get; set; }
	public float aSlowTime { get; set; }
	public JumpRoom[] aJumpRooms { get; private set; }
	public int aJumpRoomCount { get; private set; }
	public StageProtocolUnit[] aProtocolUnit { get; private set; }
	public JumpRoom aControlJumpRoom { get { return aJumpRooms[mControlJumpRoomIdx]; } }
	public JumpPlayer aControlJumpPlayer { get { return mControlJumpPlayer; } }
	public OnStartPlayDelegate aOnStartPlayDelegate { get; set; }
	public virtual bool aIsNetworkOK { get { return true; } }

	protected int mControlJumpRoomIdx;
	protected JumpPlayer mControlJumpPlayer;
	protected JumpMapSpec mCreationMapSpec;
	protected string mControlPlayerName;
	protected JumpCharacter mControlCharacter;

	void Awake()
	{
		main = this;
		aStage = GetComponent<Stage>();
		aGameState = GameState.Wait;
		_Awake();
	}

	void OnDestroy()
	{
		if (main == this)
			main = null;
		if (aJumpRooms != null)
		{
			for (int i = 0; i < aJumpRooms.Length; ++i)
				aJumpRooms[i].Dispose();
		}
	}

	protected virtual void _Awake()
	{
	}

	public virtual void CreateOrJoinRoom(JumpMapSpec pCreationMapSpec, string pPlayerName, JumpCharacter pCharacter)
	{
		mCreationMapSpec = pCreationMapSpec;
		mControlPlayerName = pPlayerName;
		mControlCharacter = pCharacter;
	}

	public virtual void ExitRoom()
	{
		aGameState = GameState.Finish;
	}

	/// <summary>
	/// The control player jumps only in play, alive and not held by a tutorial pause.
	/// </summary>
	public virtual bool Input_Jump()
	{
		if (aGameState != GameState.Play || mControlJumpPlayer == null || aStage.aTutorialPause
			|| mControlJumpPlayer.aGameOverState != JumpPlayer.GameOverState.None)
			return false;
		return mControlJumpPlayer.Jump();
	}

	public virtual void Input_Emoticon(int pEmoticonIdx)
	{
	}

	public virtual void SyncEvent(SyncEventType pEventType, int pParam1 = 0, int pParam2 = 0)
	{
	}

	/// <summary>
	/// The session id seeds every room alike, so all clients build the same maps.
	/// </summary>
	protected void InitJumpRoom(int pSessionId)
	{
		aJumpRoomCount = GameConfig.get.aMaxPlayerCount;
		aJumpRooms = new JumpRoom[aJumpRoomCount];
		aProtocolUnit = new StageProtocolUnit[aJumpRoomCount];
		for (int i = 0; i < aJumpRoomCount; ++i)
		{
			aJumpRooms[i] = ObjectPool<JumpRoom>.get.Allocate();
			aJumpRooms[i].aIdx = i;
			aJumpRooms[i].Init(GameManager.main.aGameMode, mCreationMapSpec, null, pSessionId);
		}
	}

	protected int _GetRoomIdx(int i)
	{
		return i;
	}

	protected int _GetPlayerIdx(int i)
	{
		return i;
	}

	protected JumpPlayer _GetControlJumpPlayer(int i)
	{
		return aJumpRooms[i].aPlayers[_GetPlayerIdx(i)];
	}

	protected void CreateControlJumpPlayer(int pRoomIdx, string pGuid, string pCountry, string pName, string pPlatform, string pPlatformId, string pProfileUrl, JumpCharacter pCharacter)
	{
		mControlJumpRoomIdx = pRoomIdx;
		mControlJumpPlayer = aJumpRooms[pRoomIdx].CreatePlayer(_GetPlayerIdx(pRoomIdx), pGuid, pCountry, pName, pPlatform, pPlatformId, pProfileUrl, pCharacter, false, false);
	}

	/// <summary>
	/// A player with a jump record is a bot this client simulates from that record.
	/// </summary>
	protected void CreateOtherJumpPlayer(int pRoomIdx, string pGuid, string pCountry, string pName, string pPlatform, string pPlatformId, string pProfileUrl, JumpCharacter pCharacter, bool pHasRecord, string pRecord, bool pIsReady)
	{
		JumpPlayer lPlayer = aJumpRooms[pRoomIdx].CreatePlayer(_GetPlayerIdx(pRoomIdx), pGuid, pCountry, pName, pPlatform, pPlatformId, pProfileUrl, pCharacter, true, pHasRecord);
		lPlayer.aSyncEventJumpRecord = pRecord;
		lPlayer.aIsReadyToPlay = pIsReady;
	}

	protected void EnterStage()
	{
		aStage.EnterStage(this);
	}

	/// <summary>
	/// Called once all players are ready: a unit per present player, then the ready count.
	/// </summary>
	protected void InitStageProtocolUnits<T>() where T : StageProtocolUnit, new()
	{
		for (int i = 0; i < aJumpRoomCount; ++i)
		{
			JumpPlayer lPlayer = _GetControlJumpPlayer(i);
			if (lPlayer == null)
				continue;
			aProtocolUnit[i] = new T();
			aProtocolUnit[i].Init(this, i, lPlayer, aStage.aPlayers[i]);
		}

		if (aGameState == GameState.Wait)
			aGameState = GameState.AllReady;
	}
}

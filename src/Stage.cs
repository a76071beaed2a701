using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The battle scene's root: owns the match protocol (StageFingerProtocol online, StageLocalProtocol
/// in the tutorial), shows its rooms through the map, the players, the view and the UI, and holds
/// the tutorial's state.
/// </summary>
public class Stage : MonoBehaviour
{
	public StageView vView;
	public StageMap vMap;
	public StageFxManager vFxManager;
	public StageUi_UGUI vUi;
	public StagePlayerSkillControl stagePlayerSkillControl;
	public Transform vPlayerRoot;

	public StageProtocol aJumpProtocol { get; private set; }
	public JumpRoom aJumpRoom { get { return aJumpProtocol.aControlJumpRoom; } }
	public StagePlayer[] aPlayers { get; private set; }
	public StagePlayer aControlPlayer { get; private set; }
	public StagePlayer aViewPlayer { get; private set; }
	public bool aPrePrefabsLoaded { get; private set; }
	public bool aIsReceiveGameOver { get; set; }
	public int aServerPlayTime { get { return mIsStarted ? (int)(DateTime.Now - mStartAt).TotalMilliseconds : 0; } }

	public bool aControlTutorialEnd { get; set; }
	public bool aTutorialFirstDie { get; set; }
	/// <summary>
	/// A tutorial step that pauses the stage holds its rooms at once, between two of their steps, until its touch lifts it.
	/// </summary>
	public bool aTutorialPause
	{
		get { return mTutorialPause; }
		set
		{
			mTutorialPause = value;
			if (aJumpProtocol.aJumpRooms != null)
				foreach (JumpRoom r in aJumpProtocol.aJumpRooms) r.aIsPaused = value;
		}
	}
	public bool aTutorialPopup { get; set; }
	public bool aTutorialTouch { get; set; }
	public TutorialMission aTutorialMission { get; set; }
	public GameObject aReviveMsg { get; set; }
	public GameObject aComboMissMsg { get; set; }

	private bool mTutorialPause;
	private bool mIsStarted;
	private DateTime mStartAt;
	private float mLastViewY;

	void Awake()
	{
		aJumpProtocol = GetComponent<StageProtocol>();
		if (aJumpProtocol == null)
			aJumpProtocol = !GameManager.main.vUserData.IsClearTutorial() ? (StageProtocol)gameObject.AddComponent<StageLocalProtocol>() : gameObject.AddComponent<StageFingerProtocol>();
		aJumpProtocol.aOnStartPlayDelegate += _OnStartPlay;
		aPlayers = new StagePlayer[GameConfig.get.aMaxPlayerCount];
	}

	IEnumerator Start()
	{
		if (GameSocketNetwork.main != null)
			GameSocketNetwork.main.aOnResultInfoDelegate = _OnResultInfo;

		while (!aJumpProtocol.aIsReady) yield return null;

		GameUserData lUserData = GameManager.main.vUserData;
		aJumpProtocol.CreateOrJoinRoom(lUserData.aPlayerJumpMapSpec, lUserData.aDisplayName, lUserData.aPlayerCharacter);
	}

	void OnDestroy()
	{
		if (GameSocketNetwork.main != null && GameSocketNetwork.main.aOnResultInfoDelegate == _OnResultInfo)
			GameSocketNetwork.main.aOnResultInfoDelegate = null;
	}

	/// <summary>
	/// Players joining later get their view here, and the view follows the watched player.
	/// </summary>
	void Update()
	{
		if (aJumpProtocol.aJumpRooms == null || aControlPlayer == null)
			return;

		_CreateStagePlayers();

		float lViewY = aViewPlayer.aJumpPlayer.aPlayCenterCoordY * 0.001f;
		vView.UpdateScrollView(lViewY, lViewY >= mLastViewY ? StageView.ScrollDirection.Up : StageView.ScrollDirection.Down, aViewPlayer.aJumpPlayer.aIsPlayCenterIsDown);
		mLastViewY = lViewY;
	}

	/// <summary>
	/// Called by the protocol once the own player is in the room: the map of the own room is shown
	/// and the prefabs are made before the protocol reports ready.
	/// </summary>
	public void EnterStage(StageProtocol pProtocol)
	{
		_CreateStagePlayers();
		vMap.Load(pProtocol.aControlJumpRoom.aMap);
		SetViewPlayer(aControlPlayer);
		StartCoroutine(_PreCreatePrefabs());
	}

	public void SetViewPlayer(StagePlayer pPlayer)
	{
		aViewPlayer = pPlayer;
		if (vMap.aJumpMap != pPlayer.aJumpRoom.aMap)
			vMap.Load(pPlayer.aJumpRoom.aMap);
		mLastViewY = pPlayer.aJumpPlayer.aPlayCenterCoordY * 0.001f;
		vView.UpdateScrollView(mLastViewY, StageView.ScrollDirection.Up, true);
	}

	/// <summary>
	/// Slows time while the own player passes the rival's record in a combo skill; the slow time is
	/// counted for the bots' completion check.
	/// </summary>
	public void UpdatePlayTimeScale()
	{
		JumpPlayer lControl = aJumpProtocol.aControlJumpPlayer;
		JumpPlayer lRival = null;
		for (int i = 0; i < aPlayers.Length; ++i)
		{
			if (aPlayers[i] != null && aPlayers[i] != aControlPlayer && aPlayers[i].aJumpPlayer.aGameOverState == JumpPlayer.GameOverState.None)
				lRival = aPlayers[i].aJumpPlayer;
		}

		JumpRoom lRoom = lControl.aRoom;
		lControl.UpdatePassingSlow(lRival, lRoom.aPassingVisibleRange, lRoom.aPassingSlowCheckRange, lRoom.aSnapInRange, lRoom.aSnapDuration);
		Time.timeScale = lControl.aPassingSlowMilliTimeScale / 1000f;
		if (Time.timeScale < 1f)
			aJumpProtocol.aSlowTime += Time.unscaledDeltaTime;
	}

	public void CheckInvokeEmoticon(JumpMatchingEmoticonSpec.InvokeType pType)
	{
		for (int i = 0; i < aPlayers.Length; ++i)
		{
			if (aPlayers[i] != null && aPlayers[i] != aControlPlayer)
				vUi.vEmoticonMgr.CheckInvokeEmoticon(pType, aPlayers[i].aJumpPlayer, aControlPlayer.aJumpPlayer);
		}
	}

	public void ResultAnimPlay()
	{
		Time.timeScale = 1f;
		vUi.vGameEndCounter.GameOverCountStart();
		vUi.vGameOverPopUp.gameObject.SetActive(true);
	}

	/// <summary>
	/// The tutorial lifts the characters (or with false only the own one) above its dimmed screen.
	/// </summary>
	public void ChangeLayerCharacter(bool pIsAll = true)
	{
		for (int i = 0; i < aPlayers.Length; ++i)
		{
			if (aPlayers[i] != null && (pIsAll || aPlayers[i] == aControlPlayer))
				ObjectUtil.ChangeLayersRecursively(aPlayers[i].aTransform, (int)E_GAME_LAYERS.Name15_UI_Object);
		}
	}

	public void ChangeLayerBlock()
	{
		ObjectUtil.ChangeLayersRecursively(vMap.aTransform, (int)E_GAME_LAYERS.Name15_UI_Object);
	}

	public void ResetTutorialLayer()
	{
		for (int i = 0; i < aPlayers.Length; ++i)
		{
			if (aPlayers[i] != null)
				ObjectUtil.ChangeLayersRecursively(aPlayers[i].aTransform, (int)E_GAME_LAYERS.Name16_3DCharacter);
		}
		ObjectUtil.ChangeLayersRecursively(vMap.aTransform, 0);
	}

	private void _CreateStagePlayers()
	{
		StageProtocol lProtocol = aJumpProtocol;
		for (int i = 0; i < lProtocol.aJumpRoomCount; ++i)
		{
			JumpPlayer lJumpPlayer = lProtocol.aJumpRooms[i].aPlayers[i];
			if (lJumpPlayer == null || aPlayers[i] != null)
				continue;

			StagePlayer lPlayer = AssetManager.get.InstantiateComponentObject<StagePlayer>(lJumpPlayer.aCharacter.aStagePrefabAssetKey);
			lPlayer.transform.SetParent(vPlayerRoot, false);
			lPlayer.Init(this, lJumpPlayer, lJumpPlayer == lProtocol.aControlJumpPlayer, vUi.vPlayerHeightSliders[i], vUi.vPlayerHuds[i]);
			aPlayers[i] = lPlayer;
			if (lPlayer.aIsControlPlayer)
				aControlPlayer = lPlayer;
		}
	}

	private IEnumerator _PreCreatePrefabs()
	{
		yield return StartCoroutine(vMap.PreCreatePrefabs());
		vUi.vEmoticonMgr.PreCreatePrefabs();
		aPrePrefabsLoaded = true;
	}

	private void _OnStartPlay(DateTime pStartAt)
	{
		mStartAt = pStartAt;
		mIsStarted = true;
	}

	private void _OnResultInfo()
	{
		aIsReceiveGameOver = true;
		GameManager.main.LoadPVPResult();
	}
}

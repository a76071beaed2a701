using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The tutorial and bot game without a match server: the same rooms run here, the opponent is the
/// tutorial bot (TutorialManager's name, character, jump record and seed), and the outcome goes
/// to the PlayerPrefs keys the result screen reads and to the server as the tutorial match's result.
/// </summary>
public class StageLocalProtocol : StageProtocol
{
	private const float cReadyCountTime = 3f;
	private const float cResultDelay = 2f;
	private static readonly TUTORIAL_ID[] cMatchTutorials = { TUTORIAL_ID.BE_FIRST_TUTORIAL, TUTORIAL_ID.TUTORIAL_MATCH_WINCOUNT_1, TUTORIAL_ID.TUTORIAL_MATCH_WINCOUNT_2, TUTORIAL_ID.TUTORIAL_MATCH_WINCOUNT_3, TUTORIAL_ID.TUTORIAL_MATCH_WINCOUNT_4 };

	void Start()
	{
		aIsReady = true;
	}

	public override void CreateOrJoinRoom(JumpMapSpec pCreationMapSpec, string pPlayerName, JumpCharacter pCharacter)
	{
		base.CreateOrJoinRoom(pCreationMapSpec, pPlayerName, pCharacter);

		TutorialManager lTutorial = GameManager.main.vTutorialMgr;
		InitJumpRoom(lTutorial.GetTutorialRandomSeed());
		CreateControlJumpPlayer(0, GameManager.main.aAccountGuid, string.Empty, pPlayerName, string.Empty, string.Empty, string.Empty, pCharacter);
		mControlJumpPlayer.aIsReadyToPlay = true;
		CreateOtherJumpPlayer(1, "bot", string.Empty, lTutorial.GetTutorialBotInfo_Name(), "BOT", string.Empty, string.Empty,
			lTutorial.GetTutorialBotInfo_Character(), true, lTutorial.GetTutorialBotInfo_JumpRecord(), true);

		EnterStage();
		StartCoroutine(_UpdatePlay());
	}

	/// <summary>
	/// True when the control player is not a local human, so there is no one to revive.
	/// </summary>
	public bool TutorialReviveCheckBotPlayer()
	{
		return mControlJumpPlayer == null || mControlJumpPlayer.aIsBot;
	}

	public bool IsDeadBotPlayer()
	{
		for (int i = 0; i < aJumpRoomCount; ++i)
		{
			JumpPlayer lPlayer = _GetControlJumpPlayer(i);
			if (lPlayer != null && lPlayer.aIsBot && lPlayer.aGameOverState != JumpPlayer.GameOverState.None)
				return true;
		}
		return false;
	}

	private IEnumerator _UpdatePlay()
	{
		while (!aStage.aPrePrefabsLoaded) yield return null;

		InitStageProtocolUnits<StageFingerUnit>();
		aStage.vUi.StartReadyCount();
		yield return new WaitForSeconds(cReadyCountTime);
		aStage.vUi.vGameStartCount.SetActive(false);

		aGameState = GameState.Play;
		if (aOnStartPlayDelegate != null)
			aOnStartPlayDelegate(DateTime.Now);

		for (int i = 0; i < aJumpRoomCount; ++i)
		{
			aJumpRooms[i].StartPlay();
			if (aProtocolUnit[i] != null && aProtocolUnit[i].aJumpPlayer.aIsBot)
				((StageFingerUnit)aProtocolUnit[i]).StartBotPlay((pIdx, pSyncTime) =>
					aProtocolUnit[pIdx].aJumpPlayerSync.aSyncEventReceiveList.Add(new JumpSyncEventReceive { aSyncTime = pSyncTime, aEventType = SyncEventType.Jump }));
		}

		while (aGameState == GameState.Play && mControlJumpPlayer.aGameOverState == JumpPlayer.GameOverState.None)
		{
			// A tutorial step that pauses the stage holds the rooms until its touch lifts the pause.
			if (!aStage.aTutorialPause)
			{
				for (int i = 0; i < aJumpRoomCount; ++i)
					aJumpRooms[i].UpdatePlay(_GetControlJumpPlayer(i));
				aStage.UpdatePlayTimeScale();
			}
			yield return null;
		}

		aGameState = GameState.Finish;
		aStage.ResultAnimPlay();

		JumpPlayer lBot = _GetControlJumpPlayer(1);
		PlayerPrefs.SetString("Tutorial_MatchResult", mControlJumpPlayer.aRecordHeight > lBot.aRecordHeight ? "Win" : "Lose");
		PlayerPrefs.SetInt("Tutorial_MyInfo_Height", mControlJumpPlayer.aRecordHeight);
		PlayerPrefs.SetInt("Tutorial_BotInfo_Height", lBot.aRecordHeight);

		yield return new WaitForSeconds(cResultDelay);
		GameUserData lUserData = GameManager.main.vUserData;
		TUTORIAL_ID lTutorial = cMatchTutorials[Mathf.Min(lUserData.aTutorialWinCount, cMatchTutorials.Length - 1)];
		GameManager.main.vHttpNetwork.Request_UpdateTutorialMatchResult((int)lTutorial, mControlJumpPlayer.aRecordHeight > lBot.aRecordHeight ? 1 : 0, (pError, pInfo) =>
		{
			if (pError == 0)
				lUserData.UpdateTutorialMatchResult(pInfo);
			aStage.aIsReceiveGameOver = true;
			GameManager.main.LoadPVPResult();
		});
	}
}

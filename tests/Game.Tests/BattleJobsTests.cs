using System;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// Jobs 33, 34, 36, 37: matchmaking, playing a stage against a bot through the match server, the result, the tutorial.
public class BattleJobsTests
{
	/// A player past the tutorial in the lobby, the entry popups closed, on the character view of the first stage.
	static Account Lobby()
	{
		Account a = TestGame.RunToLobby(x => { x.TutorialWinCount = 3; x.Daily[0].Received = 1; x.Daily[0].RecvDate = DateTime.UtcNow; });
		Assert.True(Engine.RunUntil(() => { Engine.Click("QuestPopup.OnClickDestroy", null); QuestNotice q = Object.FindObjectOfType<QuestNotice>(); return q != null && q.aEnabled; }, 10f));
		Engine.Click("PvpLobbyStageInfo.OnClickSelectCharacterButton", null);
		Engine.RunFor(1f);
		return a;
	}

	static Stage PlayingStage()
	{
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "BattleStage", 25f));
		Stage lStage = Object.FindObjectOfType<Stage>();
		Assert.True(Engine.RunUntil(() => lStage.aJumpProtocol.aGameState == StageProtocol.GameState.Play, 15f));
		return lStage;
	}

	[Fact]
	public void Job34PlayAgainstBot()
	{
		Account a = Lobby();
		Engine.Click("LobbyMenuSelectCharacter.OnClickStartButton", null);
		Stage lStage = PlayingStage();
		for (int i = 0; i < 30 && SceneManager.GetActiveScene().name == "BattleStage"; i++)
		{
			Engine.Tap();
			Engine.RunFor(1f);
			JumpPlayer p = lStage.aJumpProtocol.aControlJumpPlayer;
			Console.WriteLine("t " + i + " me " + p.aRecordHeight + " vy " + p.aJumpObject.aVelocityY + " combo " + p.aComboCount + " skill " + p.aJumpObject.aPlayingSkillSpec + " items " + p.aItemUseCount + " spd " + p.aJumpObject.aPassiveJumpSpeedAdd + "/" + p.aJumpObject.aBuffJumpSpeedAdd + " g " + p.aRoom.aMap.aGravityAccel + " sp " + p.aRoom.aMap.aNextPlatformHeight + " go " + p.aGameOverState + " y " + p.aPlayCenterCoordY);
		}
	}
}

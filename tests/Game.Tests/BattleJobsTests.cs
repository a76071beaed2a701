using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// Jobs 33, 34, 36, 37: matchmaking, playing a stage against a bot through the match server, the result, the tutorial.
public class BattleJobsTests
{
	static string Scene() { return SceneManager.GetActiveScene().name; }

	/// A player past the tutorial in the lobby, the entry popups closed, presses start on the first stage's character view.
	static Account StartMatching()
	{
		Account a = TestGame.RunToLobby(x => { x.TutorialWinCount = 3; x.Daily[0].Received = 1; x.Daily[0].RecvDate = DateTime.UtcNow; });
		Assert.True(Engine.RunUntil(() => { Engine.Click("QuestPopup.OnClickDestroy", null); QuestNotice q = Object.FindObjectOfType<QuestNotice>(); return q != null && q.aEnabled; }, 10f));
		Engine.Click("PvpLobbyStageInfo.OnClickSelectCharacterButton", null);
		Engine.RunFor(1f);
		Assert.True(Engine.Click("LobbyMenuSelectCharacter.OnClickStartButton", null));
		Assert.True(TestGame.RunToScene("Matching"));
		return a;
	}

	/// The match the server made with a bot after the wait, on the stage, in play.
	static StageProtocol Playing()
	{
		Assert.True(TestGame.RunToScene("BattleStage", 30f));
		StageProtocol p = Object.FindObjectOfType<Stage>().aJumpProtocol;
		Assert.IsType<StageFingerProtocol>(p);
		Assert.True(Engine.RunUntil(() => p.aGameState == StageProtocol.GameState.Play, 25f));
		return p;
	}

	/// Job 33: the search waits on the server; cancel leaves the search and goes back to the lobby, and no match follows.
	[Fact]
	public void Job33CancelSearch()
	{
		StartMatching();
		MatchingMgr lMgr = Object.FindObjectOfType<MatchingMgr>();
		Assert.True(Engine.RunUntil(() => lMgr.matchingState == MatchingMgr.MatchingState.Find, 5f));
		Engine.RunFor(2.5f);
		Assert.True(Engine.Click("MatchingMgr.ExitMatching", null));
		Assert.True(TestGame.RunToScene("BattleLobby"));
		Engine.RunFor(6f);
		Assert.Equal("BattleLobby", Scene());
	}

	/// Job 34: after the wait the server matches a bot (matchinfo); on the stage taps make the player jump and climb
	/// while the bot plays its jump record; left alone, the player is caught by the bottom flame.
	[Fact]
	public void Job34PlayAgainstBot()
	{
		StartMatching();
		StageProtocol p = Playing();
		JumpPlayer lMe = p.aControlJumpPlayer;
		JumpPlayer lBot = p.aJumpRooms.Select(r => r.aPlayers.FirstOrDefault(x => x != null && x != lMe)).First(x => x != null);
		Assert.True(lBot.aIsBot);
		for (int i = 0; i < 12; i++) { Engine.Tap(); Engine.RunFor(0.4f); }
		Assert.True(lMe.aRecordHeight > 0);
		Assert.True(Engine.RunUntil(() => lMe.aGameOverState == JumpPlayer.GameOverState.FlameTouch, 40f));
		Assert.True(lBot.aRecordHeight > 0);
	}

	/// Job 36: the match ends by time on the match server; the result screen settles it as resultinfo says (gold, a win or a
	/// loss, the channels), then find a new player searches again and exit goes back to the lobby.
	[Fact]
	public void Job36ResultThenFindAndExit()
	{
		Account a = StartMatching();
		int lGold = a.Gold;
		Playing();
		Assert.True(TestGame.RunToScene("Matching", 120f));
		MatchingMgr lMgr = Object.FindObjectOfType<MatchingMgr>();
		Assert.True(Engine.RunUntil(() => lMgr.matchingState == MatchingMgr.MatchingState.Rematch, 15f));
		Assert.Equal(1, a.Win + a.Lose + a.Draw);
		Assert.Equal(a.GetQuest(1001).OptionalData >= 300 ? 1 : 0, a.GetQuest(1001).Complete);
		Assert.NotEqual(lGold, a.Gold);
		Assert.Equal(a.Gold, GameManager.main.vUserData.aGold);
		Assert.True(Engine.Click("MatchingMgr.FindPlayer", null));
		Assert.True(Engine.RunUntil(() => lMgr.matchingState == MatchingMgr.MatchingState.Find, 3f));
		Engine.RunFor(2.5f);
		Assert.True(Engine.Click("MatchingMgr.ExitMatching", null));
		Assert.True(TestGame.RunToScene("BattleLobby"));
	}

	/// Job 37: a new account's first stage runs offline against the tutorial bot; taps every 0.3-0.6 s climb, through the
	/// tutorial revive and the combo skills (a pausing step holds the rooms), to the time-up; the match result goes to the server (tutorialmatchresult),
	/// which counts a win, and the result screen follows.
	[Fact]
	public void Job37Tutorial()
	{
		TestGame.Start();
		PlayerPrefs.SetInt("isPlayed", 1);
		Engine.LoadFirstScene("Launch");
		Assert.True(Engine.RunUntil(() => GameObject.Find("GuestButton") != null, 15f));
		Engine.Press("GuestButton");
		Assert.True(TestGame.RunToScene("BattleStage"));
		StageProtocol p = Object.FindObjectOfType<Stage>().aJumpProtocol;
		Assert.IsType<StageLocalProtocol>(p);
		Assert.True(Engine.RunUntil(() => p.aGameState == StageProtocol.GameState.Play, 10f));
		Engine.Click("TutorialBEPopup.OnClickCloseTutorialPopup", null);
		Engine.RunFor(1f);
		// A tutorial step that pauses the stage holds both rooms until its touch lifts the pause.
		Stage lStage = Object.FindObjectOfType<Stage>();
		lStage.aTutorialPause = true;
		int[] lSyncTimes = { p.aJumpRooms[0].aSyncTime, p.aJumpRooms[1].aSyncTime };
		Engine.RunFor(0.5f);
		Assert.Equal(lSyncTimes, new[] { p.aJumpRooms[0].aSyncTime, p.aJumpRooms[1].aSyncTime });
		lStage.aTutorialPause = false;
		for (int i = 0; i < 250 && p.aGameState == StageProtocol.GameState.Play; i++) { Engine.Tap(); Engine.RunFor(0.3f + 0.1f * (i % 4)); }
		Assert.NotNull(Object.FindObjectOfType<Stage>().aReviveMsg);
		Assert.NotEmpty(Object.FindObjectOfType<Stage>().aReviveMsg.GetComponent<TutorialUIControl>().phaseList);
		Assert.True(p.aControlJumpPlayer.aRecordHeight > 0);
		Assert.True(TestGame.RunToScene("Matching", 30f));
		Account a = TestGame.Server.Accounts.ById(GameManager.main.aAccountGuid);
		Assert.Equal(PlayerPrefs.GetInt("Tutorial_MyInfo_Height") > PlayerPrefs.GetInt("Tutorial_BotInfo_Height") ? 1 : 0, a.TutorialWinCount);
		Assert.Equal(a.TutorialWinCount, GameManager.main.vUserData.aTutorialWinCount);
	}

	/// Job 37 after the first tutorial win: the lobby's box step pays its box (tutorialclear 50), the next step picks the
	/// character and starts the second tutorial match, offline against the tutorial bot's second character.
	[Fact]
	public void Job37SecondTutorialMatch()
	{
		Account a = TestGame.RunToLobby(x => { x.TutorialWinCount = 1; x.Tutorials[21] = 0; x.Tutorials[50] = 0; });
		string[] lSteps = { "Touch", "Touch", "BoxScreen", "TreasureBoxAnimController.OnFirstAutoAction", "BoxRewardOpenItem.StopItemAnimation",
			"BoxRewardOpenItem.ItemInfoAnimation", "BoxRewardOpenMgr.OnClickNextReward", "TreasureBoxAnimController.OnMoveDownEnd",
			"BoxRewardOpenMgr.OnClickNextReward", "TreasureBoxAnimController.OnOutEnd", "Touch", "Touch", "Touch" };
		foreach (string c in lSteps)
			Assert.True(Engine.RunUntil(() => c == "BoxScreen" ? GameObject.Find(c) != null : c != "Touch" ? Engine.Click(c, null)
				: Object.FindObjectOfType<TutorialPhase>()?.vTouch.activeSelf == true && Engine.Click("TutorialPhase.OnClickNextTutorial", null), 5f), c);
		Assert.Equal(1, a.Tutorials[50]);
		Assert.True(TestGame.RunToScene("BattleStage", 30f));
		StageProtocol p = Object.FindObjectOfType<Stage>().aJumpProtocol;
		Assert.IsType<StageLocalProtocol>(p);
		Assert.True(Engine.RunUntil(() => p.aGameState == StageProtocol.GameState.Play, 10f));
		JumpPlayer lBot = p.aJumpRooms.Select(r => r.aPlayers.FirstOrDefault(x => x != null && x != p.aControlJumpPlayer)).First(x => x != null);
		Assert.Equal(4001, lBot.aCharacterSpec.aSpecNo);
	}
}

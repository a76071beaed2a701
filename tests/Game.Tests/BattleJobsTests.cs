using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// Jobs 31-37: friends, friend match, matchmaking, playing a stage, emoticons, the result, the tutorial.
public class BattleJobsTests
{
	/// Job 37: a new account's first stage runs offline against the tutorial bot; taps make the player climb; at its end
	/// the match result goes to the server, which clears the first tutorial and counts the win.
	[Fact]
	public void Tutorial()
	{
		TestGame.Start();
		PlayerPrefs.SetInt("isPlayed", 1);
		Engine.LoadFirstScene("Launch");
		Assert.True(Engine.RunUntil(() => GameObject.Find("GuestButton") != null, 15f));
		Engine.Press("GuestButton");
		Assert.True(TestGame.RunToScene("BattleStage"));
		Stage lStage = Object.FindObjectOfType<Stage>();
		Assert.IsType<StageLocalProtocol>(lStage.aJumpProtocol);
		Assert.True(Engine.RunUntil(() => lStage.aJumpProtocol.aGameState == StageProtocol.GameState.Play, 10f));
		Engine.RunFor(1f);
		int lHeight = lStage.aJumpProtocol.aControlJumpPlayer.aRecordHeight;
		for (int i = 0; i < 20; i++) { Engine.Tap(); Engine.RunFor(0.3f); }
		Assert.True(lStage.aJumpProtocol.aControlJumpPlayer.aRecordHeight > lHeight);
		Assert.True(TestGame.RunToScene("Matching", 90f));
		Account a = TestGame.Server.Accounts.ById(GameManager.main.aAccountGuid);
		System.Console.WriteLine("bot " + PlayerPrefs.GetInt("Tutorial_BotInfo_Height") + " me " + PlayerPrefs.GetInt("Tutorial_MyInfo_Height"));
		Assert.Equal(PlayerPrefs.GetString("Tutorial_MatchResult") == "Win" ? 1 : 0, a.TutorialWinCount);
	}
}

/*
 * Drives the start of the game from the Launch scene to the tutorial stage or the lobby, against
 * the test server that TestGame holds. The path runs through the story, the loading screen with
 * its terms popup, table loading and guest login. Each test begins from TestGame.Start or
 * TestGame.RunToLobby, and LaunchToLoginPopup is the shared path to the login popup; it sets
 * isPlayed first so the story is skipped. Checks read the active scene, the game's managers and
 * the server's Account, so the client and server values can be compared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// Jobs 2, 3, 4, 6 and 10 from the start (job 1 is LaunchTests).
public class LoadingJobsTests
{
	/// <summary>
	/// The login popup counts as shown once an object named GuestButton exists.
	/// </summary>
	static bool LoginPopupShown() { return GameObject.Find("GuestButton") != null; }

	static void LaunchToLoginPopup()
	{
		// This must be set before Launch loads; without it Launch goes to Story instead of
		// Loading.
		PlayerPrefs.SetInt("isPlayed", 1);
		Engine.LoadFirstScene("Launch");
		Assert.True(Engine.RunUntil(LoginPopupShown, 15f));
	}

	[Fact]
	public void StorySkippedSetsIsPlayedAndGoesToLoading()
	{
		TestGame.Start();
		Engine.LoadFirstScene("Launch");
		// The skip control only appears once the story runs, so the press waits for it.
		Assert.True(Engine.RunUntil(() => GameObject.Find("skipInput") != null, 5f));
		Engine.Press("skipInput");
		Assert.True(TestGame.RunToScene("Loading", 3f));
		Assert.Equal(1, PlayerPrefs.GetInt("isPlayed"));
		Assert.Equal(1, PlayerPrefs.GetInt("isEndStory"));
	}

	/// A device in Korean first sees the terms popup with the terms of service and the privacy policy; agreeing to both shows the push notice, then the login popup.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LoadingFillsTheSliderLoadsTheTablesAndShowsTheLoginPopup(bool pKorean)
	{
		TestGame.Start();
		// The UI culture is saved here and restored in finally, so the Korean case does not leak
		// into later tests in the same process.
		CultureInfo lCulture = CultureInfo.CurrentUICulture;
		if (pKorean) CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
		try
		{
			PlayerPrefs.SetInt("isPlayed", 1);
			Engine.LoadFirstScene("Launch");
			if (pKorean)
			{
				Assert.True(Engine.RunUntil(() => GameObject.Find("AllAgreeButton") != null, 15f));
				ClauseAgreePopup lTerms = Object.FindObjectOfType<ClauseAgreePopup>();
				Assert.Contains("이용약관", lTerms.vEulaText.text);
				Assert.Contains("개인정보", lTerms.vPrivacyPolicyText.text);
				Engine.Press("AllAgreeButton");
				Assert.True(Engine.RunUntil(() => GameObject.Find("vPushStateInfo") != null, 1f));
				Assert.True(GameManager.main.GetKoreaPrivacy());
			}
			Assert.True(Engine.RunUntil(LoginPopupShown, 15f));
		}
		finally { CultureInfo.CurrentUICulture = lCulture; }
		// A slider value of exactly 1 shows that loading reached its end before the popup.
		Assert.Equal(1f, Object.FindObjectOfType<LoadingControl>().vLoadingSlider.value);
		Assert.True(GameManager.main.vUserData.gameObject.activeSelf);
		Assert.NotNull(JumpMapSpecTable.get.GetSpecByIdx(0));
		Assert.False(GameManager.main.aIsAuthenticated);
	}

	[Fact]
	public void TableLoadingReadsEveryClientTableWithoutAnError()
	{
		TestGame.Start();
		StringWriter lLog = new StringWriter();
		TextWriter lOut = Console.Out;
		// Console output is captured so the launch log can be searched for [error] and
		// [exception]; finally restores it even when the launch fails.
		Console.SetOut(lLog);
		try { LaunchToLoginPopup(); }
		finally { Console.SetOut(lOut); }
		// Reads the private static sCache of Resources by reflection and expects a Tables0/name
		// key for each table file copied beside the test binaries.
		Dictionary<string, Object> lRead = (Dictionary<string, Object>)typeof(Resources).GetField("sCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Tables0")))
			Assert.True(lRead.ContainsKey("Tables0/" + Path.GetFileNameWithoutExtension(f)), f);
		Assert.DoesNotContain("[error]", lLog.ToString());
		Assert.DoesNotContain("[exception]", lLog.ToString());
	}

	[Fact]
	public void GuestLoginOfANewPlayerMakesTheAccountAndGoesToTheTutorialStage()
	{
		TestGame.Start();
		LaunchToLoginPopup();
		Engine.Press("GuestButton");
		Assert.True(TestGame.RunToScene("BattleStage"));
		Assert.True(GameManager.main.aIsAuthenticated);
		Account a = TestGame.Server.Accounts.ById(GameManager.main.aAccountGuid);
		Assert.Equal(0, a.TutorialWinCount);
		Assert.Equal(a.Gold, GameManager.main.vUserData.aGold);
	}

	[Fact]
	public void GuestLoginOfAPlayerWhoHasPlayedShowsTheLobbyWithTheAccountsValues()
	{
		Account a = TestGame.RunToLobby(x => { x.Gold = 4321; x.Diamond = 87; });
		Engine.RunFor(1f);
		string lScreen = Engine.Describe();
		// Gold is shown with a thousands separator, so 4321 appears as 4,321.
		Assert.Contains("4,321", lScreen);
		Assert.Contains("87", lScreen);
		Assert.Equal(a.Id, GameManager.main.aAccountGuid);
	}

	[Fact]
	public void LoggedInElsewhereAsksAndContinuesOnOk()
	{
		TestGame.Start();
		// The account looks active just now in another session on another device, so guest login
		// must ask before taking it over.
		Account a = TestGame.PlayedAccount(x => { x.SessionId = "elsewhere"; x.Udid = "other-device"; x.LastSeen = DateTime.UtcNow; });
		LaunchToLoginPopup();
		Engine.Press("GuestButton");
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<CommonPopup>() != null, 5f));
		Assert.False(GameManager.main.aIsAuthenticated);
		// Pressing Ok continues the login, and the server then records this client's device id and
		// a new session.
		Object.FindObjectOfType<CommonPopup>().OnClickedOk();
		Assert.True(TestGame.RunToScene("BattleLobby"));
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, a.Udid);
		Assert.NotEqual("elsewhere", a.SessionId);
	}

	[Fact]
	public void NetworkErrorOffersARetryThatGoesThroughOnceTheServerIsBack()
	{
		Account a = TestGame.RunToLobby();
		Object.FindObjectOfType<TopUserInfo>().OnClickFriend();
		Engine.RunFor(0.5f);
		// The friend account is made while the server still runs; only the friend-list request
		// after StopServer meets the outage.
		Account lFriend = TestGame.Server.Accounts.Add(TestGame.Server.NewAccount(new Dictionary<string, string> { { "id", "friend" } }));
		TestGame.StopServer();
		try
		{
			a.Friends.Add(new Friend { Id = lFriend.Id, Status = "following" });
			Object.FindObjectOfType<FriendListPopup>().RequestFriendList();
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<CommonPopup>() != null, 15f));
		}
		finally { TestGame.RestartServer(); }
		// The failed request stored nothing, so the list is still empty before the retry.
		Assert.Empty(GameManager.main.vUserData.aPlayerFollowingFriendList);
		Object.FindObjectOfType<CommonPopup>().OnClickedOk();
		// Ok on the error popup retries the request, which now reaches the restarted server and
		// returns the one friend.
		Assert.True(Engine.RunUntil(() => GameManager.main.vUserData.aPlayerFollowingFriendList.Count == 1, 5f));
		Assert.Equal(lFriend.Nickname, GameManager.main.vUserData.aPlayerFollowingFriendList[0].vNickname);
	}
}

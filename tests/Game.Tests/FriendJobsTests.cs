/*
 * Tests friend jobs by running two games against one test server. This test's game is driven in
 * process through Engine clicks and typing. The second game runs as a child process: it gets
 * console lines and is checked through its captured output. TwoInLobby makes both accounts and
 * brings both players to the lobby, and FriendMatch goes on from there into one BattleStage.
 * Server Account objects are read directly for friend state, and each test's using kills the child
 * process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// Jobs 31, 32 and 35 between two players: this test's game and a second start (Player.dll) in its own
/// process on its own data folder, pointed at the test's server and driven through its console.
public class FriendJobsTests
{
	sealed class SecondPlayer : IDisposable
	{
		readonly Process mProcess;
		/// <summary>
		/// Filled on a background thread by the output handler, so every read and append locks it.
		/// </summary>
		readonly StringBuilder mOut = new StringBuilder();

		public SecondPlayer(string pData)
		{
			ProcessStartInfo p = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", pData, "--server", Scenes.sServerUrl }) p.ArgumentList.Add(a);
			mProcess = Process.Start(p);
			// The handler is attached before BeginOutputReadLine starts reading. A null e.Data at
			// end of stream becomes an empty line through AppendLine.
			mProcess.OutputDataReceived += (s, e) => { lock (mOut) mOut.AppendLine(e.Data); };
			mProcess.BeginOutputReadLine();
		}

		public string Output { get { lock (mOut) return mOut.ToString(); } }

		/// <summary>
		/// Flushes once after the whole batch, so the child reads all the lines together.
		/// </summary>
		public void Send(params string[] pLines) { foreach (string l in pLines) mProcess.StandardInput.WriteLine(l); mProcess.StandardInput.Flush(); }

		/// Runs this test's game meanwhile until the second player's console shows pText.
		public bool WaitFor(string pText, float pSeconds) { return Engine.RunUntil(() => Output.Contains(pText), pSeconds); }

		/// <summary>
		/// The process is killed if it is still running and is not waited for.
		/// </summary>
		public void Dispose() { if (!mProcess.HasExited) mProcess.Kill(); }
	}

	/// A player past the tutorial with today's attendance taken.
	static void Played(Account a, string pName)
	{
		a.Nickname = pName;
		a.TutorialWinCount = 3;
		a.Daily[0].Received = 1;
		a.Daily[0].RecvDate = DateTime.UtcNow;
	}

	/// Two players in the lobby with the entry popups closed: the second one's account is made for its own data
	/// folder, then this game's; pFriends makes them friends on the server.
	static SecondPlayer TwoInLobby(out Account a, out Account b, bool pFriends)
	{
		string lData = TestGame.Start();
		PlayerPrefs.SetInt("isPlayed", 1);
		// This account belongs to lData's device. RunToLobby then starts a fresh data folder, so a
		// belongs to a new device and b to the folder the child process gets.
		Account lB = b = TestGame.PlayedAccount(x => Played(x, "Bee"));
		a = TestGame.RunToLobby(x =>
		{
			Played(x, "Ay");
			// Both Friends lists are edited so that each player follows the other.
			if (pFriends) { x.Friends.Add(new Friend { Id = lB.Id, Status = "following" }); lB.Friends.Add(new Friend { Id = x.Id, Status = "following" }); }
		});
		SecondPlayer p = new SecondPlayer(lData);
		// Up to 15 rounds of 2 s each, pressing the guest button each time until the child reports
		// the lobby scene.
		for (int i = 0; i < 15 && !p.WaitFor("[scene] BattleLobby", 2f); i++) p.Send("press GuestButton");
		// Each round, both games close their quest popup, for up to 30 half-second rounds until
		// the child prints E_END.
		for (int i = 0; i < 30 && !p.WaitFor("E_END", 0.5f); i++) { p.Send("click QuestPopup.OnClickDestroy"); Engine.Click("QuestPopup.OnClickDestroy", null); }
		Assert.Contains("E_END", p.Output);
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<QuestNotice>().aEnabled, 5f));
		return p;
	}

	static FriendListItem Row() { return Object.FindObjectOfType<FriendListItem>(); }

	[Fact]
	public void Job31FindAddAndAcceptAFriend()
	{
		using SecondPlayer lB = TwoInLobby(out Account a, out Account b, false);
		Assert.True(Engine.Click("TopUserInfo.OnClickFriend", null));
		Engine.RunFor(0.5f);
		Assert.True(Engine.Click("FriendListPopup.OnClickFindFriend", null));
		Engine.RunFor(0.5f);
		Assert.True(Engine.Type("vInputAccountGUID", b.Id));
		Assert.True(Engine.Click("FindFriendPopup.OnRequestFriend", null));
		Assert.True(lB.WaitFor("_OnAddFriend pmangid : " + a.Id, 5f));
		// The child opens its friend list, accepts the request, then "show" prints the visible UI
		// values.
		lB.Send("click TopUserInfo.OnClickFriend", "wait 1", "click FriendListItem.OnRequestAccept", "wait 1", "show");
		Assert.True(lB.WaitFor("Popup_AcceptFriend(Clone)", 10f));
		Assert.Equal("following", a.GetFriend(b.Id).Status);
		Assert.Equal("following", b.GetFriend(a.Id).Status);
		// Cuts the output at the last "> show" so the pattern below matches only that dump.
		string lShown = lB.Output.Substring(lB.Output.LastIndexOf("> show"));
		Assert.Matches("vNickname \"Ay\"\\s+vLoginDate \"[^\"]*\"\\s+vTextScore \"W: 0 L: 0 D: 0\"\\s+vPanelFollowing", lShown);

		// Waits for the friend data to refresh before reopening the list, so the new row appears.
		Assert.True(Engine.RunUntil(() => GameManager.main.vUserData.aIsFriendUpdated, 5f));
		Assert.True(Engine.Click("FriendListPopup.OnClickDestroy", null));
		Assert.True(Engine.Click("TopUserInfo.OnClickFriend", null));
		Assert.True(Engine.RunUntil(() => Row() != null && Row().aConnected, 5f));
		Assert.Equal("Bee", Row().vNickname.text);
		Assert.True(Row().vPanelFollowing.activeSelf);
	}

	/// The player JumpPlayer of id pId in this game's match rooms.
	static JumpPlayer InMatch(string pId)
	{
		StageProtocol p = StageProtocol.main;
		// Returns null before a protocol or its rooms exist, so RunUntil callers keep polling.
		if (p == null || p.aJumpRooms == null) return null;
		return p.aJumpRooms.Where(r => r != null).SelectMany(r => r.aPlayers).FirstOrDefault(x => x != null && x.aBribevelID == pId);
	}

	/// Two friends in one match: this game asks the second player to play, the second accepts.
	static SecondPlayer FriendMatch(out Account a, out Account b)
	{
		SecondPlayer lB = TwoInLobby(out a, out b, true);
		Assert.True(Engine.Click("TopUserInfo.OnClickFriend", null));
		Assert.True(Engine.RunUntil(() => Row() != null && Row().aConnected, 5f));
		Assert.True(Engine.Click("FriendListItem.OnRequestPlay", null));
		// The child logs this line when the play request from a arrives.
		Assert.True(lB.WaitFor("target id : " + a.Id, 5f));
		lB.Send("wait 0.5", "click ChoosePlayPopup.OnRequestAccept");
		Assert.True(TestGame.RunToScene("BattleStage", 20f));
		return lB;
	}

	[Fact]
	public void Job32FriendMatchRequestedAndAcceptedPutsBothInOneMatch()
	{
		using SecondPlayer lB = FriendMatch(out Account a, out Account b);
		Assert.True(GameManager.main.aFriendMatch);
		Assert.IsType<StageFingerProtocol>(StageProtocol.main);
		// The second player may join the rooms later, so this polls for up to 10 s.
		Assert.True(Engine.RunUntil(() => InMatch(b.Id) != null, 10f));
		Assert.False(InMatch(b.Id).aIsBot);
		Assert.True(lB.WaitFor("[scene] BattleStage", 5f));
	}

	[Fact]
	public void Job35EmoticonReachesTheOtherPlayer()
	{
		using SecondPlayer lB = FriendMatch(out Account a, out Account b);
		Assert.True(Engine.RunUntil(() => StageProtocol.main.aGameState == StageProtocol.GameState.Play, 20f));
		// Picks the HUD by the second player's aPlayerIdx, so only an emoticon shown for that
		// player counts.
		Transform lRoot = Object.FindObjectOfType<StageUi_UGUI>().vPlayerHuds[InMatch(b.Id).aPlayerIdx].vEmoticonRoot;
		Func<bool> lShown = () => lRoot.GetComponentsInChildren<StageEmoticonItem>().Any(e => e.name.StartsWith("Emoticon_2"));
		// Checked absent first, so a later match can only come from the child's click.
		Assert.False(lShown());
		// The argument 2 selects the emoticon whose item name starts with Emoticon_2.
		lB.Send("click StageEmoticonMgr.OnClickEmoticon 2");
		Assert.True(Engine.RunUntil(lShown, 5f));
	}
}

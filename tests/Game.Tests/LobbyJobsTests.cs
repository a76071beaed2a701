using System;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// Jobs 5, 7-9, 11-21 in the lobby, from the start.
public class LobbyJobsTests
{
	static T Shown<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>
	/// The entry flow is over once the quest notice is enabled.
	/// </summary>
	static bool FlowEnded() { QuestNotice q = Shown<QuestNotice>(); return q != null && q.aEnabled; }

	/// A player past the tutorial (today's attendance taken unless pSetUp changes it) in the lobby once the entry
	/// popups are closed.
	static Account Lobby(Action<Account> pSetUp = null)
	{
		Account a = TestGame.RunToLobby(x =>
		{
			// Three tutorial wins put the player past the tutorial, and day 0 attendance taken
			// today keeps the attendance popup away.
			x.TutorialWinCount = 3;
			x.Daily[0].Received = 1;
			x.Daily[0].RecvDate = DateTime.UtcNow;
			pSetUp?.Invoke(x);
		});
		// Up to 30 rounds of 0.3 s, closing the quest popup whenever it is up.
		for (int i = 0; i < 30 && !FlowEnded(); i++)
		{
			Engine.RunFor(0.3f);
			Engine.Click("QuestPopup.OnClickDestroy", null);
		}
		Assert.True(FlowEnded());
		return a;
	}

	[Fact]
	public void Job11EntryPopupsComeInOrder()
	{
		// Set before the lobby loads and cleared in finally; its first line becomes the notice
		// title.
		TestGame.Server.NoticeText = "News\nA new stage is open";
		try
		{
			TestGame.RunToLobby(x => x.TutorialWinCount = 3);
			Assert.True(Engine.RunUntil(() => Shown<LobbyNoticePopup>() != null, 5f));
			Engine.RunFor(0.1f);
			Assert.Equal("News", Shown<LobbyNoticePopup>().vTitle.text);
			// Each entry popup opens only after the one before it closes: notice, attendance, then
			// quest.
			Assert.Null(Shown<AttendancePopupExtend>());
			Engine.Click("LobbyNoticePopup.OnClickDestroy", null);
			Assert.True(Engine.RunUntil(() => Shown<AttendancePopupExtend>() != null, 5f));
			Assert.Null(Shown<QuestPopup>());
			Engine.Click("AttendancePopupExtend.OnClickDestroy", null);
			Assert.True(Engine.RunUntil(() => Shown<QuestPopup>() != null, 5f));
			Assert.False(FlowEnded());
			Engine.Click("QuestPopup.OnClickDestroy", null);
			Assert.True(Engine.RunUntil(FlowEnded, 3f));
		}
		finally { TestGame.Server.NoticeText = null; }
	}

	[Fact]
	public void Job12AttendanceRewardAddsItsDiamonds()
	{
		Account a = TestGame.RunToLobby(x => { x.TutorialWinCount = 3; x.Diamond = 50; });
		Assert.True(Engine.RunUntil(() => Shown<AttendancePopupExtend>() != null, 8f));
		Assert.True(Engine.Press("vButtonReceive"));
		Engine.RunFor(1.5f);
		Assert.Equal(1, a.Daily[0].Received);
		// The day's reward adds to the 50 diamonds, and the client's total cash must match the
		// server.
		Assert.Equal(50 + a.Daily[0].Reward, a.Diamond);
		Assert.Equal(a.Diamond, GameManager.main.vUserData.aTotalCash);
		Assert.True(Engine.RunUntil(() => Shown<TopUserInfo>().vCashCount.text == a.Diamond.ToString(), 3f));
	}

	[Fact]
	public void Job12AttendanceClaimedElsewhereStillCloses()
	{
		Account a = TestGame.RunToLobby(x => x.TutorialWinCount = 3);
		Assert.True(Engine.RunUntil(() => Shown<AttendancePopupExtend>() != null, 8f));
		// Claimed on the server while the popup is open; closing it must still work.
		a.Daily[0].Received = 1;
		a.Daily[0].RecvDate = DateTime.UtcNow;
		Assert.True(Engine.Click("AttendancePopupExtend.OnClickDestroy", null));
		Assert.True(Engine.RunUntil(() => Shown<AttendancePopupExtend>() == null, 3f));
	}

	[Fact]
	public void Job13UnderButtonsSwitchThePanels()
	{
		Lobby();
		PVPLobbyMgr lMgr = Shown<PVPLobbyMgr>();
		Assert.True(Engine.Press("Button_Shop"));
		Engine.RunFor(0.6f);
		Assert.Equal("Shop", lMgr.GetCurrentMenuName());
		Assert.True(Shown<LobbyMenuShop>().gameObject.activeInHierarchy);
		// Only the current panel exists: the match panel is gone while the shop shows, and the
		// other way round.
		Assert.Null(Shown<LobbyMenuMatch>());
		Assert.True(Engine.Press("Button_Matching"));
		Engine.RunFor(0.6f);
		Assert.Equal("MainLobby", lMgr.GetCurrentMenuName());
		Assert.NotNull(Shown<LobbyMenuMatch>());
		Assert.Null(Shown<LobbyMenuShop>());
	}

	[Fact]
	public void Job14StageSwitchPicksTheNextChannel()
	{
		Lobby();
		int lFirst = GameManager.main.vUserData.aPVPChannel;
		Assert.True(Engine.Click("LobbyMenuStage.SwitchStage", "1"));
		// A step of 1 moves to the next channel and makes map spec 2 the player's.
		Assert.Equal(lFirst + 1, GameManager.main.vUserData.aPVPChannel);
		Assert.Same(JumpMapSpecTable.get.GetSpecByIdx(2), GameManager.main.vUserData.aPlayerJumpMapSpec);
		Engine.RunFor(0.5f);
		// A step of -5 from the second channel lands on the first, not below it.
		Assert.True(Engine.Click("LobbyMenuStage.SwitchStage", "-5"));
		Assert.Equal(lFirst, GameManager.main.vUserData.aPVPChannel);
	}

	[Fact]
	public void Job15SwitchCharacterSelectsIt()
	{
		Lobby();
		Assert.True(Engine.Click("LobbyMenuMatch.ShowSelectCharacter", null));
		Engine.RunFor(0.2f);
		LobbyMenuSelectCharacter lSelect = Shown<LobbyMenuSelectCharacter>();
		int lFrom = lSelect.aCurrentCharacterIndex;
		Assert.True(Engine.Click("LobbyMenuSelectCharacter.OnClickSwitchCharacter", "1"));
		Assert.Equal(lFrom + 1, lSelect.aCurrentCharacterIndex);
		// The character at the new index becomes the player's.
		JumpCharacter lPicked = lSelect.characters[lFrom + 1].aJumpCharacter;
		Assert.Same(lPicked, GameManager.main.vUserData.aPlayerCharacter);
	}

	[Fact]
	public void Job17NicknameChangeRefusesAnEmptyName()
	{
		Account a = Lobby();
		string lOld = a.Nickname;
		Assert.True(Engine.Click("TopUserInfo.OnClickModifyUserName", null));
		Engine.RunFor(0.2f);
		Assert.True(Engine.Type("vInputName", ""));
		Engine.Click("NameChangePopup.OnClickChangeName", null);
		Engine.RunFor(0.5f);
		// The empty name is refused on the client, and the server's nickname is left unchanged.
		Assert.True(Shown<NameChangePopup>().aIsInvalid);
		Assert.Equal("This nickname cannot be used", Shown<NameChangePopup>().vTextWarning.text);
		Assert.Equal(lOld, a.Nickname);
		Assert.True(Engine.Type("vInputName", "Hopper"));
		Engine.Click("NameChangePopup.OnClickChangeName", null);
		Assert.True(Engine.RunUntil(() => Shown<NameChangePopup>() == null, 3f));
		Assert.Equal("Hopper", a.Nickname);
		Assert.Equal("Hopper", Shown<TopUserInfo>().vUserName.text);
	}

	[Fact]
	public void Job18OptionsSetSoundEffectsAndLanguage()
	{
		Lobby();
		Assert.True(Engine.Click("TopUserInfo.OnClickOption", null));
		Engine.RunFor(0.2f);
		Engine.Click("OptionManager.SetVolume", "0");
		Engine.Click("OptionManager.OnClickCheckBoxEffect", "0");
		// Volume 0 and effects off must survive the language change below.
		Assert.Equal(0f, SoundManager.main.aMasterVolume);
		Assert.False(GameManager.main.aIsEffectOn);
		// Changing language reloads through Loading back to the lobby, with localized texts now in
		// Korean.
		Assert.True(Engine.Press("OptionLanguageItem(Clone)#" + (int)LocalizingLanguage.Korean));
		Assert.True(TestGame.RunToScene("Loading", 3f));
		Assert.True(TestGame.RunToScene("BattleLobby"));
		Assert.Equal(LocalizingLanguage.Korean, LocalizingTable.get.aLanguage);
		Engine.RunFor(0.5f);
		Assert.Equal("얼음 성", Array.Find(Object.FindObjectsOfType<LocalizingText>(), x => x.vLocalizingKey == "Map_IceCastle").vText.text);
		Assert.Equal(0f, SoundManager.main.aMasterVolume);
	}

	[Fact]
	public void Job21BackKeyGoesToTheMainMenuThenAsksToQuit()
	{
		Lobby();
		PVPLobbyMgr lMgr = Shown<PVPLobbyMgr>();
		Engine.Press("Button_Accessory");
		Engine.RunFor(0.5f);
		// Escape in a sub-menu returns to the main menu without a popup; a second one in the main
		// menu asks to quit, and Cancel closes that without quitting.
		Engine.Key(KeyCode.Escape);
		Engine.RunFor(0.5f);
		Assert.Equal("MainLobby", lMgr.GetCurrentMenuName());
		Assert.Null(Shown<CommonPopup>());
		Engine.Key(KeyCode.Escape);
		Assert.True(Engine.RunUntil(() => Shown<CommonPopup>() != null, 2f));
		Assert.Equal("Quit the game?", Shown<CommonPopup>().vMessageLabel.text);
		Engine.Click("CommonPopup.OnClickedCancel", null);
		Engine.RunFor(0.3f);
		Assert.Null(Shown<CommonPopup>());
		Assert.False(Engine.IsQuitting);
	}

	[Fact]
	public void Job08LogOutReturnsToTheLoginPopup()
	{
		Lobby();
		Assert.True(Engine.Click("TopUserInfo.OnClickOption", null));
		Engine.RunFor(0.2f);
		Assert.True(Engine.Click("OptionManager.OnClickLogOut", null));
		Assert.True(TestGame.RunToScene("Loading", 3f));
		Assert.True(Engine.RunUntil(() => GameObject.Find("GuestButton") != null, 10f));
		// After logout the account guid is back to "null_0".
		Assert.Equal("null_0", GameManager.main.aAccountGuid);
		// The lobby's GameManager goes with its managers: the Loading scene's one is the only one left.
		Assert.Single(Object.FindObjectsOfType<GameHttpNetwork>());
	}

	[Fact]
	public void Job08DeleteAccountAfterTwoConfirmsRemovesItOnTheServer()
	{
		Account a = Lobby();
		Engine.Click("TopUserInfo.OnClickOption", null);
		Engine.RunFor(0.2f);
		Assert.True(Engine.Click("OptionManager.OnClickUnRegist", null));
		Engine.RunFor(0.2f);
		Engine.Click("CommonPopup.OnClickedOk", null);
		Engine.RunFor(0.3f);
		Assert.Equal("Delete your account now?", Shown<CommonPopup>().vMessageLabel.text);
		// The server is held while the request goes out: its answer quits the app (the process is killed), so no
		// frame runs after it and the test only looks at the server.
		System.Threading.Monitor.Enter(a);
		try
		{
			Engine.Click("CommonPopup.OnClickedOk", null);
			Engine.RunFor(1f);
			// While the lock is held, the account still exists.
			Assert.NotNull(TestGame.Server.Accounts.ById(a.Id));
		}
		finally { System.Threading.Monitor.Exit(a); }
		// Once the lock is released, the server gets up to 50 × 20 ms (1 s) to remove the account.
		for (int i = 0; i < 50 && TestGame.Server.Accounts.ById(a.Id) != null; i++) System.Threading.Thread.Sleep(20);
		Assert.Null(TestGame.Server.Accounts.ById(a.Id));
	}

	[Fact]
	public void Job20SystemAndInlineNoticesShow()
	{
		TestGame.RunToLobby(x => x.TutorialWinCount = 3);
		SystemNotice lSystem = Shown<SystemNotice>();
		Assert.True(Engine.RunUntil(() => lSystem.vNotice.activeSelf, 3f));
		Assert.Equal("Welcome! Let's Jump", lSystem.vNotice.GetComponent<UnityEngine.UI.Text>().text);
		Assert.True(Engine.RunUntil(() => GameSocketNetwork.main.aIsLogined, 5f));
		// Of the two entries, the one under "2" is the text this client shows.
		TestGame.Server.InlineNotice(new System.Collections.Generic.Dictionary<string, object> { { "2", "Maintenance at 6" }, { "9", "6시 점검" } });
		Assert.True(Engine.RunUntil(() => Shown<InlineNotice>() != null, 3f));
		Assert.Equal("Maintenance at 6", Shown<InlineNotice>().vText.text);
	}

	[Fact]
	public void Job09LongPauseOnANewDayLogsInAgain()
	{
		Account a = Lobby();
		Engine.Pause(true);
		// The private pause time is set 60 minutes back and the server's last login to yesterday,
		// so resuming counts as a long pause on a new day; gold of 7777 on the server shows the
		// login was redone.
		typeof(GameManager).GetField("mLastPauseTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(GameManager.main, DateTime.Now.AddMinutes(-60));
		a.LastLogin = DateTime.UtcNow.AddDays(-1);
		a.Gold = 7777;
		Engine.Pause(false);
		Assert.True(Engine.RunUntil(() => GameManager.main.vUserData.aGold == 7777, 5f));
		Assert.True(a.LastLogin > DateTime.UtcNow.AddMinutes(-1));
		Assert.True(TestGame.RunToScene("BattleLobby"));
	}

	[Fact]
	public void Job09SocketReconnectsAfterTheServerComesBack()
	{
		Account a = Lobby();
		Assert.True(Engine.RunUntil(() => GameSocketNetwork.main.aIsLogined, 5f));
		TestGame.StopServer();
		// The socket must see the stop before the restart, so that the reconnect is really tested.
		Assert.True(Engine.RunUntil(() => !GameSocketNetwork.main.aIsLogined, 5f));
		TestGame.RestartServer();
		Assert.True(Engine.RunUntil(() => GameSocketNetwork.main.aIsLogined, 8f));
		Assert.True(a.SocketOnline);
	}

	[Fact]
	public void Job16UpgradeForGoldRaisesAFactorAndShowsTheCutScene()
	{
		Account a = Lobby(x => x.Gold = 1500);
		Assert.True(Engine.Press("Button_CharacterInfo"));
		Engine.RunFor(0.5f);
		Assert.True(Engine.Click("LobbyMenuCharacter.OnClickUpgradeGold", null));
		Assert.True(Engine.RunUntil(() => Shown<UpgradeSuccess>() != null, 3f));
		// One upgrade costs 1000 of the 1500 gold, raises the jump factor to 1 and completes quest
		// 3201.
		Assert.Equal(500, a.Gold);
		Assert.Equal(1, a.GetCharacter(1001).Jump);
		Assert.Equal(1, a.GetQuest(3201).Complete);
		Assert.Equal(1, GameManager.main.vUserData.aPlayerCharacter.aJumpFactor);
		Assert.Equal(500, GameManager.main.vUserData.aGold);
		// With 500 left, the second upgrade is refused and nothing changes, Spring included.
		Engine.Click("LobbyMenuCharacter.OnClickUpgradeGold", null);
		Assert.True(Engine.RunUntil(() => Shown<CommonPopup>() != null, 3f));
		Assert.Equal("Not enough gold", Shown<CommonPopup>().vMessageLabel.text);
		Assert.Equal(500, a.Gold);
		Assert.Equal(0, a.GetCharacter(1001).Spring);
	}

	[Fact]
	public void Job19DailyQuestRewardPaysItsGold()
	{
		Account a = TestGame.RunToLobby(x =>
		{
			x.TutorialWinCount = 3;
			x.Daily[0].Received = 1;
			x.Daily[0].RecvDate = DateTime.UtcNow;
			x.Gold = 1000;
			Quest q = x.GetQuest(1000);
			// Quest 1000 is complete but not rewarded; its reward takes gold from 1000 to 1100 and
			// counts once toward quest 1003.
			q.Count = q.Complete = 1;
		});
		Assert.True(Engine.RunUntil(() => Shown<QuestMainDailyItem>() != null, 8f));
		Engine.RunFor(0.3f);
		Assert.True(Engine.Click("QuestMainDailyItem.OnClickDailyQuestReward", null));
		Assert.True(Engine.RunUntil(() => a.GetQuest(1000).Reward == 1, 3f));
		Engine.RunFor(0.5f);
		Assert.Equal(1, a.GetQuest(1003).Count);
		Assert.Equal(1100, a.Gold);
		Assert.Equal(1100, GameManager.main.vUserData.aGold);
		Assert.Equal(1, GameManager.main.vUserData.GetQuest(1000).aRewarded);
		QuestMainDailyItem lItem = Shown<QuestMainDailyItem>();
		// The reward button is still shown right after the claim and is hidden after 4 s.
		Assert.True(lItem.vButtonGetReward.activeSelf);
		Engine.RunFor(4f);
		Assert.False(lItem.vButtonGetReward.activeSelf);
	}

	[Fact]
	public void Job19AchievementRewardPaysAndShowsTheNextStep()
	{
		// Achievement 3001 is done at 10; its reward takes gold from 1000 to 1500 and the list
		// moves on to 3002.
		Account a = Lobby(x => { x.Gold = 1000; Quest q = x.GetQuest(3001); q.Count = 10; q.Complete = 1; });
		Assert.True(Engine.RunUntil(() => Shown<QuestNoticeAchievement>() != null, 2f));
		Assert.Equal("Win 10 matches", Shown<QuestNoticeAchievement>().vTitle.text);
		Assert.True(Engine.Click("PVPLobbyMgr.OnClickAchievement", null));
		Engine.RunFor(0.3f);
		Assert.NotNull(GameObject.Find("3001"));
		Assert.True(Engine.Click("QuestAchivementItem.OnClickGetReward", null));
		Assert.True(Engine.RunUntil(() => GameObject.Find("3002") != null, 5f));
		Assert.Equal(1500, a.Gold);
		Assert.Equal(1500, GameManager.main.vUserData.aGold);
		Assert.Null(GameObject.Find("3001"));
	}

	/// The server account of this machine's Facebook user, signed out, made now as a player past the tutorial unless it exists.
	internal static Account FacebookAccount()
	{
		// The Facebook login gives the member id the server account is keyed by; logging out again
		// leaves the game to sign in itself.
		Facebook.Unity.FB.LogInWithReadPermissions();
		string lMember = null;
		BribevelPlus.Unity.PPPlugController.Instance.Login("FACEBOOK", Facebook.Unity.AccessToken.CurrentAccessToken.UserId, (pOk, pId) => lMember = pId);
		Facebook.Unity.FB.LogOut();
		Account a = TestGame.Server.Accounts.ByPlatformId(lMember);
		// A reused account has its session cleared so it starts signed out.
		if (a != null) { a.SessionId = null; a.SocketOnline = false; return a; }
		a = TestGame.Server.NewAccount(new System.Collections.Generic.Dictionary<string, string> { { "id", lMember }, { "platform", "facebook" } });
		a.TutorialWinCount = 3;
		// A new account gets every tutorial marked done.
		foreach (int t in new System.Collections.Generic.List<int>(a.Tutorials.Keys)) a.Tutorials[t] = 1;
		return TestGame.Server.Accounts.Add(a);
	}

	[Fact]
	public void Job05FacebookLoginReachesTheLobbyWithThatAccount()
	{
		TestGame.Start();
		PlayerPrefs.SetInt("isPlayed", 1);
		Account a = FacebookAccount();
		a.Gold = 4321;
		Engine.LoadFirstScene("Launch");
		Assert.True(Engine.RunUntil(() => GameObject.Find("FaceBookButton") != null, 15f));
		Engine.Press("FaceBookButton");
		Assert.True(TestGame.RunToScene("BattleLobby"));
		Assert.Equal(GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK, GameManager.main.aPlatformType);
		Assert.Equal(a.Id, GameManager.main.aAccountGuid);
		Assert.Equal(4321, GameManager.main.vUserData.aGold);
	}

	[Fact]
	public void Job07LinkingAFacebookUserWithItsOwnAccountLetsThePlayerKeepTheGuestOne()
	{
		Account lFacebook = FacebookAccount();
		lFacebook.Gold = 9999;
		Account a = Lobby(x => x.Gold = 1234);
		Engine.Press("FreeChargeButton");
		Engine.RunFor(0.5f);
		Assert.True(Engine.Click("OfferWallPopup.LoginFaceBook", null));
		Assert.True(Engine.RunUntil(() => Shown<AccountChoicePopup>() != null, 8f));
		AccountChoicePopup lChoice = Shown<AccountChoicePopup>();
		// Both accounts' gold shows with separators. The Facebook toggle starts off, so the choice
		// keeps the guest account: the Facebook account loses its platform id and the guest
		// becomes the Facebook one.
		Assert.Equal("9,999", lChoice.vFaceBookInfo.vTextGold.text);
		Assert.Equal("1,234", lChoice.vGuestInfo.vTextGold.text);
		Assert.False(lChoice.vFaceBookInfo.vToggle.isOn);
		Engine.Click("AccountChoicePopup.OnClickChoice", null);
		Assert.True(Engine.RunUntil(() => Shown<AccountCompletePopup>() != null, 3f));
		Assert.Null(lFacebook.PlatformId);
		Engine.Click("AccountCompletePopup.OnClickDestroy", null);
		Assert.True(Engine.RunUntil(() => GameManager.main.aAccountGuid == a.Id && GameManager.main.vUserData.aGold == 1234, 8f));
		Assert.Equal("facebook", a.Platform);
		Assert.Equal(GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK, GameManager.main.aPlatformType);
	}

	[Fact]
	public void Job07LinkingAFacebookUserWithoutAnAccountLinksTheGuest()
	{
		Account lOld = FacebookAccount();
		string lMember = lOld.PlatformId;
		// With the Facebook user's account removed, linking attaches the guest directly and no
		// choice popup shows.
		TestGame.Server.Accounts.Remove(lOld.Id);
		Account a = Lobby();
		Engine.Press("FreeChargeButton");
		Engine.RunFor(0.5f);
		Assert.True(Engine.Click("OfferWallPopup.LoginFaceBook", null));
		Assert.True(Engine.RunUntil(() => GameManager.main.aPlatformType == GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK && Shown<PVPLobbyMgr>() != null, 8f));
		Engine.RunFor(2f);
		Assert.Null(Shown<AccountChoicePopup>());
		Assert.Equal(lMember, a.PlatformId);
		Assert.Equal("facebook", a.Platform);
		Assert.Equal(a.Id, GameManager.main.aAccountGuid);
	}

	[Fact]
	public void Job11PendingMatchResultIsWaitedForBeforeTheAttendance()
	{
		MatchServer lMatch = (MatchServer)typeof(StandInServer).GetField("mMatch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(TestGame.Server);
		MatchRoom lRoom = new MatchRoom { Id = "pending", Started = true, EndBy = DateTime.Now.AddSeconds(30) };
		TestGame.RunToLobby(x =>
		{
			x.TutorialWinCount = 3;
			lRoom.Players.Add(new MatchPlayer { Id = x.Id });
			lMatch.Rooms[lRoom.Id] = lRoom;
		});
		// The room is removed in finally so it cannot hold up later tests.
		try
		{
			Assert.True(Engine.RunUntil(() => Shown<WaitResultPopup>() != null, 8f));
			Engine.RunFor(1f);
			Assert.Null(Shown<AttendancePopupExtend>());
			// Only once the room ends does the lobby move on from waiting to the attendance popup.
			lRoom.Ended = true;
			Assert.True(Engine.RunUntil(() => Shown<AttendancePopupExtend>() != null, 8f));
			Assert.Null(Shown<WaitResultPopup>());
		}
		finally { lMatch.Rooms.TryRemove(lRoom.Id, out lRoom); }
	}

	[Fact]
	public void Job20AFriendComingOnlineShowsASystemNotice()
	{
		Account lFriend = TestGame.Server.NewAccount(new System.Collections.Generic.Dictionary<string, string> { { "id", Guid.NewGuid().ToString("N") } });
		TestGame.Server.Accounts.Add(lFriend);
		lFriend.Nickname = "Buddy";
		lFriend.SessionId = "friend-session";
		Account a = Lobby(x => x.Friends.Add(new Friend { Id = lFriend.Id, Status = "following" }));
		// The two follow each other, so the friend coming online concerns this player.
		lFriend.Friends.Add(new Friend { Id = a.Id, Status = "following" });
		Assert.True(Engine.RunUntil(() => GameSocketNetwork.main.aIsLogined, 5f));
		bool lConnected = false;
		// A second socket connection plays the friend's client.
		SocketIO.SocketIOConnection lOther = new SocketIO.SocketIOConnection("ws://127.0.0.1:" + TestGame.Server.HttpPort + "/socket.io/?EIO=4&transport=websocket", false, (e, d) => lConnected |= e == "connect");
		try
		{
			// Dispatch runs on each check so the connect callback can set lConnected.
			Assert.True(Engine.RunUntil(() => { lOther.Dispatch(); return lConnected; }, 5f));
			// The session id matches the one set on the friend's account.
			lOther.Emit("connectpmangid", "{\"pmangid\":\"" + lFriend.Id + "\",\"char_selection\":1001,\"sessionid\":\"friend-session\"}", null);
			SystemNotice lNotice = Shown<SystemNotice>();
			Assert.True(Engine.RunUntil(() => lNotice.vNotice.activeSelf && lNotice.vNotice.GetComponent<UnityEngine.UI.Text>().text.Contains("Buddy"), 5f));
		}
		finally { lOther.Close(); }
	}
}

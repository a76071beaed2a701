using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// Jobs 38-43: free charge, treasure boxes, mailbox, more games and rating, local notifications, achievements.
public class RewardJobsTests
{
	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>
	/// Waits 8 s unless told otherwise.
	/// </summary>
	static bool Until(Func<bool> pCondition, float pSeconds = 8f) { return Engine.RunUntil(pCondition, pSeconds); }

	/// The console lines written while pAction runs (the stand-ins log what the device would show).
	static string Console(Action pAction)
	{
		StringWriter w = new StringWriter();
		TextWriter lOut = System.Console.Out;
		System.Console.SetOut(w);
		// Out is restored in finally so a failing action does not leave the console redirected.
		try { pAction(); } finally { System.Console.SetOut(lOut); }
		return w.ToString();
	}

	/// A player with no attendance left today in the lobby, the entry flow's quest popup (if any) closed.
	static Account Lobby(Action<Account> pSetUp = null)
	{
		// Every attendance day taken today keeps the attendance popup away; 2 s lets the flow
		// reach the quest popup, and Click is false when none shows.
		Account a = TestGame.RunToLobby(x => { foreach (DailyDay d in x.Daily) { d.Received = 1; d.RecvDate = DateTime.UtcNow; } pSetUp?.Invoke(x); });
		Engine.RunFor(2f);
		if (Engine.Click("QuestPopup.OnClickDestroy", null)) Engine.RunFor(0.5f);
		return a;
	}

	[Fact]
	public void FreeChargeGiftAndAdsAreRefusedAtTheirCooldownAndDailyLimit()
	{
		// Type 1 is the ad charge, already used twice today.
		Account a = Lobby(x => x.FreeCharges.Add(new FreeCharge { Type = 1, TodayCount = 2, Last = DateTime.UtcNow, RecvDate = DateTime.UtcNow }));
		int lGold = a.Gold;
		Assert.True(Engine.Press("FreeChargeButton"));
		Assert.True(Until(() => Find<OfferWallPopup>() != null && !Find<OfferWallPopup>().listOffer[0].vStateCoolTime.activeSelf));
		OfferWallItem lFree = Find<OfferWallPopup>().listOffer[0], lAd = Find<OfferWallPopup>().listOffer[1];
		Assert.True(lAd.vStateActive.activeSelf);

		// The free gift pays once, then a second press during its cooldown pays nothing.
		Assert.True(Engine.Press("Offer_FREE"));
		Assert.True(Until(() => lFree.vStateCoolTime.activeSelf));
		Assert.True(a.Gold > lGold);
		lGold = a.Gold;
		Engine.Press("Offer_FREE");
		Engine.RunFor(1f);
		Assert.Equal(lGold, a.Gold);

		lGold = GameManager.main.vUserData.aGold;
		// One more ad pays 100 gold and makes three today; the next press pays nothing and the
		// count stays at 3.
		Engine.Press("Offer_AD_MOVIE");
		Assert.True(Until(() => lAd.vStateCoolTime.activeSelf));
		Assert.Equal(lGold + 100, GameManager.main.vUserData.aGold);
		Engine.Press("Offer_AD_MOVIE");
		Engine.RunFor(1f);
		Assert.Equal(3, a.FreeCharges.First(c => c.Type == 1).TodayCount);
		Assert.Equal(lGold + 100, a.Gold);
	}

	/// Job 38's share: a Facebook player's share reward (type 4) is gold, on screen as on the server.
	[Fact]
	public void FacebookShareAddsItsGold()
	{
		TestGame.Start();
		PlayerPrefs.SetInt("isPlayed", 1);
		Account a = LobbyJobsTests.FacebookAccount();
		// With its type 4 entry removed, the share reward is unclaimed.
		a.FreeCharges.RemoveAll(c => c.Type == 4);
		if (!a.FreeCharges.Any(c => c.Type == 3)) a.FreeCharges.Add(new FreeCharge { Type = 3, TodayCount = 1, Last = DateTime.UtcNow });
		foreach (DailyDay d in a.Daily) { d.Received = 1; d.RecvDate = DateTime.UtcNow; }
		Engine.LoadFirstScene("Launch");
		Assert.True(Until(() => GameObject.Find("FaceBookButton") != null, 15f));
		Engine.Press("FaceBookButton");
		Assert.True(TestGame.RunToScene("BattleLobby"));
		Engine.RunFor(2f);
		if (Engine.Click("QuestPopup.OnClickDestroy", null)) Engine.RunFor(0.5f);
		int lGold = a.Gold, lCash = GameManager.main.vUserData.aTotalCash;
		Assert.True(Engine.Press("FreeChargeButton"));
		Assert.True(Until(() => Find<OfferWallPopup>() != null));
		Engine.RunFor(1f);
		Assert.True(Engine.Press("Offer_SNS"));
		Assert.True(Until(() => Find<RewardPopup>() != null));
		Engine.Click("RewardPopup.OnClickCloseButton", null);
		// The share pays 300 gold and leaves diamonds as they were.
		Assert.True(Until(() => GameManager.main.vUserData.aGold == lGold + 300));
		Assert.Equal(lGold + 300, a.Gold);
		Assert.Equal(lCash, GameManager.main.vUserData.aTotalCash);
	}

	[Fact]
	public void StageOpenAndInsuranceRewardsComeWithTheLobbyFlow()
	{
		// Three wins in channel 1 open stage 2; its reward takes gold from 50 to 1050 and marks
		// channel 2's reward as received.
		Account a = Lobby(x => { x.Channels.Add(new Channel { Number = 1, Win = 3 }); x.Gold = 50; });
		Assert.True(Until(() => Find<StageOpenPopup>() != null));
		Engine.Click("StageOpenPopup.OnClickDestroy", null);
		Assert.True(Until(() => a.GetChannel(2).RecvReward == 1 && Find<StageOpenPopup>() == null));
		Assert.Equal(1050, GameManager.main.vUserData.aGold);
		Assert.True(Until(() => PVPLobbyMgr.sMain.vContents.vUnderButtons[0].enabled));

		// A special offer map spec and a return to the lobby bring the insurance popup, which pays
		// 100 more for 1150.
		GameManager.main.vUserData.SetSpecialOfferMapSpec(JumpMapSpecTable.get.FindSpec(2));
		GameManager.main.QuitToLobby(true);
		Assert.True(Until(() => Find<InsurancePopup>() != null));
		Engine.Click("InsurancePopup.OnClickDestroy", null);
		Assert.True(Until(() => Find<InsurancePopup>() == null));
		Assert.Equal(1150, a.Gold);
		Assert.Equal(1150, GameManager.main.vUserData.aGold);
	}

	[Fact]
	public void TreasureBoxesOpenCollectSkipAndOneMore()
	{
		Account a = Lobby(x => x.Diamond = 100);
		Assert.True(Engine.Press("TreasureBoxButton"));
		// Box 0 waits to be opened; once it is opening, box 1 shows as locked.
		Assert.True(Until(() => Find<BoxRewardPopup>() != null && Find<BoxRewardPopup>().arrButtons[0].vButtonState == BoxRewardButton.BOX_BUTTON_STATE.WAIT));

		Engine.Click("BoxRewardPopup.OnClickBox", "0");
		Assert.True(Until(() => Find<PopupOpenTreasureBox>() != null));
		Assert.Equal("Wooden box", Find<PopupOpenTreasureBox>().vTitle.text);
		Assert.True(Engine.Press("BoxOpenButton"));
		Assert.True(Until(() => Find<BoxRewardPopup>().arrButtons[0].vButtonState == BoxRewardButton.BOX_BUTTON_STATE.OPENING));
		Assert.Equal(BoxRewardButton.BOX_BUTTON_STATE.LOCK, Find<BoxRewardPopup>().arrButtons[1].vButtonState);

		int lGold = a.Gold;
		Engine.Click("BoxRewardPopup.OnClickBox", "0");
		Assert.True(Until(() => Find<PopupOpenTreasureBox>() != null));
		// Skipping spends diamonds, pays gold and moves box 0's line to 1; the client's total cash
		// is free plus paid diamonds.
		Assert.True(Engine.Press("BoxSkipButton"));
		Assert.True(Until(() => a.Boxes[0].LineIdx == 1));
		Assert.True(a.Gold > lGold && a.Diamond < 100);
		Assert.True(Until(() => GameManager.main.vUserData.aTotalCash == a.Diamond + a.PayDiamond));

		Engine.Click("BoxRewardPopup.OnClickBox", "1");
		Assert.True(Until(() => Find<PopupOpenTreasureBox>() != null));
		Assert.True(Engine.Press("BoxOpenButton"));
		Assert.True(Until(() => a.Boxes[1].ReceivedIdx != a.Boxes[1].LineIdx));
		// Set under the account's lock so box 1 is ready now and shows as complete when the popup
		// reopens.
		lock (a) a.Boxes[1].CoolTime = DateTime.UtcNow;
		Engine.Click("BoxRewardPopup.OnClickDestroy", null);
		Assert.True(Until(() => Find<BoxRewardPopup>() == null));
		Assert.True(Engine.Press("TreasureBoxButton"));
		Assert.True(Until(() => Find<BoxRewardPopup>() != null && Find<BoxRewardPopup>().arrButtons[1].vButtonState == BoxRewardButton.BOX_BUTTON_STATE.COMPLETE));
		lGold = a.Gold;
		Engine.Click("BoxRewardPopup.OnClickBox", "1");
		Assert.True(Until(() => a.Boxes[1].LineIdx == 1 && a.Gold > lGold));

		int lDiamond = a.Diamond;
		lGold = a.Gold;
		Engine.Click("BoxRewardPopup.RequestOneMoreBoxReward", "1");
		Assert.True(Until(() => a.Gold > lGold));
		Assert.True(a.Diamond < lDiamond + 10);
	}

	[Fact]
	public void MailboxListsTakesOneAndTakesAll()
	{
		Account a = Lobby(x =>
		{
			// The gifts are 500 gold, 5 diamonds and 100 gold. Taking gift 1 pays 500, and taking
			// all pays the other 100 gold and 5 diamonds and empties the mailbox.
			x.Gifts.Add(new Gift { Gsn = 1, Type = 0, Count = 500, Sender = "GM", Message = "welcome" });
			x.Gifts.Add(new Gift { Gsn = 2, Type = 1, Count = 5, Sender = "GM", Message = "sorry" });
			x.Gifts.Add(new Gift { Gsn = 3, Type = 0, Count = 100, Sender = "GM", Message = "event" });
		});
		int lGold = a.Gold, lDiamond = a.Diamond;
		Assert.True(Engine.Press("MailBoxButton"));
		Assert.True(Until(() => Find<GiftPopup>() != null && Find<GiftPopup>().vGiftListText.text.Contains("welcome")));
		Assert.Equal(3, GameManager.main.vUserData.GetDictGiftCount());

		Engine.Click("GiftPopup.OnClickGetGift", "1");
		Assert.True(Until(() => GameManager.main.vUserData.GetDictGiftCount() == 2));
		Assert.Equal(lGold + 500, a.Gold);
		Assert.DoesNotContain("welcome", Find<GiftPopup>().vGiftListText.text);

		Engine.Click("GiftPopup.OnClickGetAllGift", null);
		Assert.True(Until(() => GameManager.main.vUserData.GetDictGiftCount() == 0));
		Assert.Equal(lGold + 600, GameManager.main.vUserData.aGold);
		Assert.Equal(lDiamond + 5, a.Diamond);
		Assert.Empty(a.Gifts);
		Assert.True(Find<GiftPopup>().vEmptyObj.activeSelf);
	}

	[Fact]
	public void MoreGamesShowsNoneAndRatingOpensTheStore()
	{
		Lobby();
		// Under button 0 opens more games, and button 4 opens the accessory menu.
		PVPLobbyMgr.sMain.vContents.vUnderButtons[0].ButtonAction();
		Assert.True(Until(() => Find<MoreGameMgr>() != null && Find<MoreGameItem>() != null));
		Assert.Equal(MoreGameItem.MoreGamePanelType.CommingSoon, Find<MoreGameItem>().panelType);

		PVPLobbyMgr.sMain.vContents.vUnderButtons[4].ButtonAction();
		Assert.True(Until(() => Find<LobbyMenuAccGachaCraft>() != null));
		Engine.Click("LobbyMenuAccGachaCraft.OnEvalPopup", null);
		Assert.True(Until(() => Find<EvalPopup>() != null));
		// The store link is only logged, so the console is checked.
		string lLog = Console(() => Engine.Click("EvalPopup.OnClickGoToAppStore", null));
		Assert.Contains("[url] market://details?id=", lLog);
	}

	[Fact]
	public void NotificationsAreSetOnPauseAndCancelledOnReturn()
	{
		// Box 0 opens in 20 minutes, so pausing sets a BoxOpen notification along with the morning
		// one; returning cancels notification 2.
		Lobby(x => { x.Boxes[0].ReceivedIdx = -1; x.Boxes[0].CoolTime = DateTime.UtcNow.AddMinutes(20); });
		string lPause = Console(() => Engine.Pause(true));
		Assert.Contains("SetNotification BoxOpen", lPause);
		Assert.Contains("SetNotification Morning", lPause);
		string lReturn = Console(() => Engine.Pause(false));
		Assert.Contains("CancelNotification 2", lReturn);
	}

	[Fact]
	public void AchievementsShowThroughPlayGames()
	{
		Lobby();
		Engine.Click("PVPLobbyMgr.OnClickAchievement", null);
		Assert.True(Until(() => Find<AchievementPopup>() != null));
		// The click signs in to Play Games, and the achievements listing is logged.
		string lLog = Console(() => { Engine.Click("AchievementPopup.OnClickAchievementPlatform", null); Engine.RunFor(1f); });
		Assert.True(GameManager.main.vGameCenter.aInterface.aIsLogined);
		Assert.Contains("[PlayGames] achievements:", lLog);
	}
}

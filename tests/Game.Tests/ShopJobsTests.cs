/*
 * Drives the shop and accessory screens of a played account through clicks and presses on the
 * engine, then checks that the server account and the client's user data agree. Lobby and
 * TestGame.RunToLobby build the account before the scene loads, so each test sets its money or
 * accessories in the setup delegate. Run clicks in order with short waits so each reply arrives
 * before the next assertion, and PopupMessage reads the text of the open CommonPopup.
 */
using StandIn;
using UnityEngine;
using Xunit;

/// Jobs 22-30: the shop and the accessories, from the lobby of an account that has played.
public class ShopJobsTests
{
	/// The lobby of an account that has played (both tutorial wins) with the given money; then the panel pPanel.
	static Account Lobby(string pPanel, int pGold, int pDiamond, int pCraftPoint = 0)
	{
		Account a = TestGame.RunToLobby(x => { x.Gold = pGold; x.Diamond = pDiamond; x.CraftPoint = pCraftPoint; x.TutorialWinCount = 2; });
		Engine.RunFor(3f);
		Engine.Click("PVPLobbyMgr.LobbyButtonAction", pPanel);
		Engine.RunFor(1f);
		return a;
	}

	static void Run(params string[] pClicks)
	{
		// Each click must find its target, with the click name as the failure message; the 0.2 s
		// between clicks and 1.5 s after the last give the server replies time to land.
		foreach (string c in pClicks) { Assert.True(Engine.Click(c, null), c); Engine.RunFor(0.2f); }
		Engine.RunFor(1.5f);
	}

	static string PopupMessage() { return Object.FindObjectOfType<CommonPopup>()?.vMessageLabel.text; }

	[Fact]
	public void Job22BuyWithGoldAndDiamonds()
	{
		Account a = Lobby("Shop", 5000, 150);
		Assert.Equal("Big treasure box pack", GameObject.Find("ShopRecommend0/ItemName").GetComponent<UnityEngine.UI.Text>().text);
		Assert.True(Engine.Press("ShopGold0"));
		Run("PurchaseGoldDiaPopup.OnClickPurchase");
		// 5000 + 1000 gold and 150 − 10 diamonds: the first gold item costs 10 diamonds and gives
		// 1000 gold.
		Assert.Equal(6000, a.Gold);
		Assert.Equal(140, a.Diamond);
		Assert.True(Engine.Press("ShopCharacter0"));
		Run("PurchaseCharPopup.OnClickPurchase");
		// The character costs 100 diamonds, 140 → 40, and is then unlocked on the server and on
		// the client.
		Assert.Equal(40, a.Diamond);
		Assert.NotNull(a.GetCharacter(2001));
		Assert.NotNull(GameManager.main.vUserData.GetUnlockedCharacter(2001));
		Assert.Equal("Character purchased.", PopupMessage());
		Run("CommonPopup.OnClickedOk");
		Engine.Click("PVPLobbyMgr.LobbyButtonAction", "Shop");
		Engine.RunFor(1f);
		Assert.True(Engine.Press("ShopPackage0"));
		Run("PurchasePackagePopup.OnClickPurchase");
		Assert.True(a.Gold > 6000 && a.Diamond >= 10);
		Assert.Equal(a.Gold, GameManager.main.vUserData.aGold);
		Assert.Equal(a.Diamond, GameManager.main.vUserData.aTotalCash);
		Assert.NotNull(GameObject.Find("BoxScreen"));

		// Refused: 10 diamonds left for the 50 of the gold chest; the client sends nothing and offers the shop.
		int lDiamond = a.Diamond;
		Assert.True(Engine.Press("ShopGold1"));
		Run("PurchaseGoldDiaPopup.OnClickPurchase");
		Assert.Equal(lDiamond, a.Diamond);
		Assert.NotNull(Object.FindObjectOfType<GotoShopPopup>());
	}

	[Fact]
	public void Job23RealMoneyPurchaseUnpaid()
	{
		Account a = Lobby("Shop", 5000, 40);
		Assert.True(Engine.Press("ShopDiamond0"));
		Run("PurchaseGoldDiaPopup.OnClickPurchase");
		// A diamond pack goes through a real payment that fails here, so neither the server nor
		// the client total moves from 40.
		Assert.Equal(40, a.Diamond);
		Assert.Equal(40, GameManager.main.vUserData.aTotalCash);
		Assert.Equal("The payment failed.", PopupMessage());
	}

	[Fact]
	public void Job24SpecialOfferStartPackageRandomOffer()
	{
		Account a = Lobby("Shop", 5000, 100);
		// The diamond offer opens with its random box (RandomBoxCSV 20001).
		Engine.Click("PVPLobbyMgr.OnClickSpecialOffer", "Diamond");
		Engine.RunFor(0.5f);
		SpecialOfferItem lDiamondOffer = Object.FindObjectOfType<SpecialOfferItem>();
		Assert.Equal("Diamonds", lDiamondOffer.vOfferReward.vTextRewardInfo.text);
		Assert.Equal("20 ~ 50", lDiamondOffer.vOfferReward.vTextRewardAmount.text);
		Run("SpecialOfferPopup.OnClickDestroy");
		Engine.Click("PVPLobbyMgr.OnClickSpecialOffer", "Gold");
		Run("SpecialOfferItem.OnClickPurchase");
		Assert.Equal("The payment failed.", PopupMessage());
		// After each failed payment the error popup is dismissed and the offer popup destroyed
		// before the next screen opens; the start package fails the same way and gold stays at
		// 5000.
		Run("CommonPopup.OnClickedOk", "SpecialOfferPopup.OnClickDestroy", "PVPLobbyMgr.OnClickStartPackage", "StartPackageItem.OnClickPurchase");
		Assert.Equal("The payment failed.", PopupMessage());
		Assert.Equal(5000, a.Gold);
		Run("CommonPopup.OnClickedOk", "StartPackageNewPopup.OnClickDestroy", "ShopRandomOfferItem.OnClickPurchase");
		// Unlike the two offers above, the random offer completes: the server ends with at least
		// 1000 more gold and at least 80 of the 100 diamonds, and a reward popup shows.
		Assert.True(a.Gold >= 6000 && a.Diamond >= 80);
		Assert.Equal(a.Gold, GameManager.main.vUserData.aGold);
		Assert.Equal(a.Diamond, GameManager.main.vUserData.aTotalCash);
		Assert.NotNull(Object.FindObjectOfType<ShopOfferRewardPopup>());
	}

	[Fact]
	public void Job25AccessoryGachaWithBoxOpening()
	{
		Account a = Lobby("Accessory", 5000, 100);
		// The gacha tab (the menu opens on craft).
		Assert.True(Engine.Click("LobbyMenuAccGachaCraft.OnSelectTab", "0"));
		Engine.RunFor(0.5f);
		Assert.True(Engine.Press("AccGachaButton0"));
		Run("CostPopup.OnClickOK");
		// One gacha pull costs 1000 gold, 5000 → 4000, and adds exactly one accessory, which the
		// client lists under its Sn.
		Assert.Equal(4000, a.Gold);
		Assert.Single(a.Accessories);
		Assert.True(GameManager.main.vUserData.aAccDic.ContainsKey(a.Accessories[0].Sn));
		Assert.NotNull(GameObject.Find("BoxScreen"));
		// The box's animation events and the player's taps.
		Run("TreasureBoxAnimController.OnFirstAutoAction", "BoxRewardOpenItem.StopItemAnimation", "BoxRewardOpenItem.ItemInfoAnimation",
			"BoxRewardOpenMgr.OnClickNextReward", "TreasureBoxAnimController.OnMoveDownEnd", "BoxRewardOpenMgr.OnClickNextReward", "TreasureBoxAnimController.OnOutEnd");
		Assert.Null(GameObject.Find("BoxScreen"));
	}

	[Fact]
	public void Job26CraftAnAccessory()
	{
		Account a = Lobby("Accessory", 5000, 100, 50);
		Run("AccItem.OnClickAccItem", "AccItemSelect.OnClickCraft", "AccCraftDismantlePopup.OnClickCraft", "PayPopup.OnClickAction");
		// Crafting costs 30 craft points, 50 → 20, on both the server and the client.
		Assert.Equal(20, a.CraftPoint);
		Assert.Single(a.Accessories);
		Assert.Equal(20, GameManager.main.vUserData.aCraftPoint);
		Assert.True(GameManager.main.vUserData.aAccDic.ContainsKey(a.Accessories[0].Sn));
		AccInfoPanel lInfo = Object.FindObjectOfType<AccInfoPanel>();
		Assert.Equal(LocalizingTable.get.GetLocalizingText(lInfo.aAccItem.aAccSpec.GetAccNameLocalizingKey()), lInfo.vName.vText.text);
	}

	[Fact]
	public void Job27DismantleOneAndSeveral()
	{
		Account a = TestGame.RunToLobby(x =>
		{
			x.TutorialWinCount = 2;
			// Three accessories of the same id with consecutive serials taken from NextAccSn.
			for (int i = 0; i < 3; i++) x.Accessories.Add(new Accessory { Sn = x.NextAccSn++, Id = 1202001 });
		});
		Engine.RunFor(3f);
		Engine.Click("PVPLobbyMgr.LobbyButtonAction", "Accessory");
		Engine.RunFor(1f);
		Run("AccItem.OnClickAccItem", "AccItemSelect.OnClickCraft", "AccCraftDismantlePopup.OnClickDismantle", "PayPopup.OnClickAction");
		Assert.Equal(2, a.Accessories.Count);
		// Dismantling one returns 15 craft points, 0 → 15; the two left give 2 × 15 = 30 more,
		// which makes the 45 checked below.
		Assert.Equal(15, a.CraftPoint);
		Run("AccItem.OnClickAccItem", "AccItemSelect.OnClickCraft", "AccCraftDismantlePopup.OnClickDismantleAll");
		Assert.True(Engine.Press("vRare"));
		Run("AccDismantleMultiPopup.OnClickDismantleAll");
		Assert.Empty(a.Accessories);
		Assert.Equal(45, a.CraftPoint);
		Assert.Empty(GameManager.main.vUserData.aAccDic);
		Assert.Equal(45, GameManager.main.vUserData.aCraftPoint);
	}

	/// The craft tab filtered (job 29's filter): pairs of a dropdown of the filter popup and the option picked on it.
	static void Filter(params string[] pDropdownOptions)
	{
		Assert.True(Engine.Click("AccCraftContentPanel.OnClickFilter", null));
		Engine.RunFor(0.5f);
		// Entries go in pairs, dropdown name then option, so the array must have an even length;
		// each option is typed into the dropdown under AccFilter(Clone) and must be accepted.
		for (int i = 0; i < pDropdownOptions.Length; i += 2)
			Assert.True(Engine.Type("AccFilter(Clone)/" + pDropdownOptions[i], pDropdownOptions[i + 1]), pDropdownOptions[i + 1]);
		Run("AccItemFilterPanel.OnClickOK");
	}

	static void FilterBunny() { Filter("vDropDownCharacter", "Bunny"); }

	/// <summary>
	/// The accessory items listed in the craft content's scroll view, read again on each call so
	/// they reflect the latest filter.
	/// </summary>
	static AccItem[] CraftList() { return GameObject.Find("AccCraftContent").GetComponentInChildren<AccScrollViewPanel>().GetComponentsInChildren<AccItem>(); }

	[Fact]
	public void Job28EquipAndTakeOffAnAccessory()
	{
		const string cInventoryItem = "AccInventory(Clone)/AccScrollView(Clone)/vContent/AccItem(Clone)/vButton";
		Account a = TestGame.RunToLobby(x =>
		{
			x.TutorialWinCount = 2;
			Character c = x.GetCharacter(1001);
			c.Jump = c.Spring = c.SkillA = c.SkillB = c.Delay = 2;
			x.Accessories.Add(new Accessory { Sn = x.NextAccSn++, Id = 1101001 });
		});
		long lSn = a.Accessories[0].Sn;
		Engine.RunFor(3f);
		Engine.Click("PVPLobbyMgr.LobbyButtonAction", "Accessory");
		Engine.RunFor(1f);
		FilterBunny();
		Assert.True(Engine.Press("CharAccNecklace"));
		Engine.RunFor(0.5f);
		// The same inventory item is pressed for equipping and, after the action, again for taking
		// off.
		Assert.True(Engine.Press(cInventoryItem));
		Run("AccItemSelect.OnClickAction");
		// The server stores the accessory's Sn in the necklace slot and the client maps that Sn
		// back to character 1001; 0 in both means unequipped.
		Assert.Equal(lSn, a.GetCharacter(1001).Necklace);
		Assert.Equal(1001, GameManager.main.vUserData.GetCharNumberEquipped(lSn));
		Assert.True(Engine.Press(cInventoryItem));
		Run("AccItemSelect.OnClickAction");
		Assert.Equal(0, a.GetCharacter(1001).Necklace);
		Assert.Equal(0, GameManager.main.vUserData.GetCharNumberEquipped(lSn));
	}

	[Fact]
	public void Job29FilterTheInventory()
	{
		Lobby("Accessory", 5000, 100);
		int lAll = CraftList().Length;
		FilterBunny();
		Assert.Equal("Bunny", GameObject.Find("AccCraftContent/vDropDownCharacter").GetComponent<UnityEngine.UI.Dropdown>().captionText.text);
		Assert.True(CraftList().Length < lAll);
		foreach (AccItem i in CraftList())
			Assert.NotEqual(2, i.aAccSpec.aId / 1000 % 100);
		// A ring effect keeps the slot on Ring and lists the rings with it; jump distance lists the necklaces.
		foreach ((string lParts, string lEffect, int lFilter) in new[] { ("Ring", "Trap hole fix", 7), ("Necklace", "Jump distance", 1) })
		{
			// The character filter is set back to all characters in the same popup, so only part
			// and effect narrow the list.
			Filter("vDropDownCharacter", "All characters", "vDropDownParts", lParts, "vDropDownEffects", lEffect);
			Assert.NotEmpty(CraftList());
			// Every listed item must match both the part's enum name and the expected
			// aEffectFilter number, compared as one tuple.
			Assert.All(CraftList(), i => Assert.Equal((lParts, lFilter), (i.aAccSpec.aPart.ToString(), i.aAccSpec.aEffectFilter)));
		}
	}

	[Fact]
	public void Job30FreeStarterCharacter()
	{
		// Tutorial 90 is left at 0 for the free character popup to appear; after the request the
		// server sets it to 1.
		Account a = TestGame.RunToLobby(x => { x.TutorialWinCount = 2; x.Tutorials[90] = 0; });
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<FreeCharacterPopup>() != null, 5f));
		TutorialUIControl lTutorial = Object.FindObjectOfType<FreeCharacterPopup>().GetComponent<TutorialUIControl>();
		// The request waits until the tutorial shows a single phase whose touch target is active.
		Assert.True(Engine.RunUntil(() => lTutorial.phaseList.Count == 1 && lTutorial.phaseList[0].vTouch.activeInHierarchy, 3f));
		// The switch to index 1 comes before the request, and character 3001 is the one granted.
		Assert.True(Engine.Click("FreeCharacterPopup.OnClickSwitchCharacter", "1"));
		Run("FreeCharacterPopup.OnClickRequestFreeCharacter");
		Assert.NotNull(a.GetCharacter(3001));
		Assert.Equal(1, a.Tutorials[90]);
		Assert.NotNull(GameManager.main.vUserData.GetUnlockedCharacter(3001));
		Assert.Equal("You got Fox!", PopupMessage());

		// Fox may play the stage: the character select opens on it with the enter button on.
		Run("CommonPopup.OnClickedOk", "LobbyMenuMatch.ShowSelectCharacter");
		LobbyMenuSelectCharacter lSelect = Object.FindObjectOfType<LobbyMenuSelectCharacter>();
		Assert.Equal("Fox", lSelect.vCharacterName.GetComponent<LocalizingText>().vText.text);
		Assert.True(lSelect.vEnterButton.enabled);
	}
}

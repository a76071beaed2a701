// The BattleLobby's shop and accessory parts (shared/notes/FLOW.md §1.4): the shop categories' slots, the random offer
// pages, the accessory tabs (gacha pages, craft panel), the character accessory buttons and the box opening's lines.
// Prefab templates sit under an inactive holder, as prefab assets whose Awake never runs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
	static void LobbyShop(GameObject pCanvas)
	{
		Root<Camera>("Main Camera").tag = "MainCamera";
		GameObject lTemplates = Part(pCanvas, "ShopTemplates");
		lTemplates.SetActive(false);

		Part(Part(pCanvas, "GoldField"), "IconGold");
		Part(Part(pCanvas, "CashField"), "Icon_Cash");
		LobbyMenuShop lShop = pCanvas.GetComponentsInChildren<LobbyMenuShop>(true)[0];
		lShop.vCategoryRecommend = new LobbyMenuShop.CategoryRecommend { vShopItem = ShopSlots(lShop.gameObject, "ShopRecommend", 1) };
		lShop.vCategoryCharacter = new LobbyMenuShop.CategoryCharacter { vShopItem = ShopSlots(lShop.gameObject, "ShopCharacter", 1) };
		lShop.vCategoryPackage = new LobbyMenuShop.CategoryPackage { vShopItem = ShopSlots(lShop.gameObject, "ShopPackage", 1) };
		lShop.vCategoryGold = new LobbyMenuShop.CategoryGold { vShopItem = ShopSlots(lShop.gameObject, "ShopGold", 2) };
		lShop.vCategoryDiamond = new LobbyMenuShop.CategoryDiamond { vShopItem = ShopSlots(lShop.gameObject, "ShopDiamond", 2) };
		GameObject lOffer = Part(lShop.gameObject, "RandomOffer");
		lShop.vCategoryRandomOffer = new LobbyMenuShop.CategoryRandomOffer { vRoot = lOffer, vShopItem = new ShopRandomOfferItem[0] };
		lShop.vHorizontalScrollSnap = Part<HorizontalScrollSnap>(lOffer, "RandomOfferPages");
		lShop.vRandomOfferHorizontal = (RectTransform)lShop.vHorizontalScrollSnap.transform;

		ShopAssets();

		LobbyMenuAccGachaCraft lAcc = pCanvas.GetComponentsInChildren<LobbyMenuAccGachaCraft>(true)[0];
		AccGachaContentPanel lGacha = Part<AccGachaContentPanel>(lAcc.gameObject, "AccGachaContent");
		lGacha.vLobbyMenuAcc = lAcc;
		lGacha.vSetTransformActive = false;
		AccGachaPageList lPages = Part<AccGachaPageList>(lGacha.gameObject, "AccGachaPageList");
		AccGachaListItem lItem = Part<AccGachaListItem>(lTemplates, "AccGachaListItem");
		lItem.vGachaButtons = new AccGachaButton[2];
		for (int i = 0; i < 2; i++)
		{
			AccGachaButton b = lItem.vGachaButtons[i] = Part<AccGachaButton>(lItem.gameObject, "AccGachaButton" + i);
			b.gameObject.AddComponent<Button>().onClick.AddListener(b.OnClickGacha);
		}
		lPages.vListItemPrefab = lItem.gameObject;
		lPages.vSpriteResourceMgr = new AccGachaPageList.SpriteResouceManager
		{
			vInnerBgSprites = new Sprite[0], vCostSprites = new[] { new Sprite(), new Sprite() },
			vButtonSprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() },
		};
		AccCraftContentPanel lCraft = Part<AccCraftContentPanel>(lAcc.gameObject, "AccCraftContent");
		lCraft.vCharSection = new AccCraftContentPanel.AccCharacterSection { vCharAccPanel = CharAccPanel(lCraft.gameObject, lTemplates) };
		lAcc.vTabContents = new[] { lGacha.gameObject, lCraft.gameObject };
		// The tab animator's states show one content (the gacha one, while shown, is on the popup stack: its back key goes
		// to Craft); it starts in Craft whenever the menu opens. Closed (no character with aAllFactor 10) shows the craft one.
		lAcc.vAnimator = lAcc.gameObject.AddComponent<Animator>();
		Engine.SetAnimatorStates(lAcc.vAnimator, "Craft", new Dictionary<string, GameObject[]>
			{ { "Gacha", new[] { lGacha.gameObject } }, { "Craft", new[] { lCraft.gameObject } }, { "Closed", new[] { lCraft.gameObject } } });

		LobbyMenuSelectCharacter lSelect = pCanvas.GetComponentsInChildren<LobbyMenuSelectCharacter>(true)[0];
		lSelect.vAccessory = CharAccPanel(lSelect.gameObject, lTemplates);

		BoxRewardOpenMgr lBox = pCanvas.GetComponentsInChildren<BoxRewardOpenMgr>(true)[0];
		lBox.vLinePos = new GameObject[2];
		lBox.vLineRoot = Part<VerticalLayoutGroup>(lBox.gameObject, "LineRoot").gameObject;
		lBox.vLineRoot.SetActive(false);
		for (int i = 0; i < 2; i++) lBox.vLinePos[i] = Part<HorizontalLayoutGroup>(lBox.vLineRoot, "LinePos" + i).gameObject;
		lBox.vActiveObjects = new[] { Part(lBox.gameObject, "BoxScreen") };
		lBox.SetTreasureBoxActive(false);
	}

	/// The loaded prefabs as Unity's would be (once: they stay loaded): localised texts, the random offer's remain-time
	/// panel, the free character popup's tutorial step, the accessory item's button calling its item.
	static void ShopAssets()
	{
		FreeCharacterPopup lFree = (FreeCharacterPopup)Resources.Load("Prefabs0/Popup/Popup_FreeCharacter", typeof(FreeCharacterPopup));
		TutorialUIControl lFreeTutorial = lFree.GetComponent<TutorialUIControl>();
		TutorialPhase lFreePhase = (TutorialPhase)Resources.Load("Prefabs0/Tutorial/TutorialPhase", typeof(TutorialPhase));
		if (lFreePhase.transform.parent == lFreeTutorial.phaseRoot.transform) return;
		lFreeTutorial.vTutorialID = (int)TUTORIAL_ID.SELECT_FREE_CHARACTER;
		lFreePhase.camDestination = null;
		lFreePhase.canvasGroup = lFreePhase.gameObject.AddComponent<CanvasGroup>();
		lFreePhase.transform.SetParent(lFreeTutorial.phaseRoot.transform);
		SkillTexts(lFree.vCharacterCommonInfo.vInfoSkill);
		KeyText(((PurchaseGoldDiaPopup)Resources.Load("Prefabs0/Shop/Popup_PurchaseGoldDia", typeof(PurchaseGoldDiaPopup))).vTextItemName);
		KeyText(((PurchasePackagePopup)Resources.Load("Prefabs0/Shop/Popup_PurchasePackage", typeof(PurchasePackagePopup))).vTextItemName);
		ShopRandomOfferItem lOfferItem = (ShopRandomOfferItem)Resources.Load("Prefabs0/Shop/ShopOfferItem", typeof(ShopRandomOfferItem));
		KeyText(lOfferItem.vTextItemName);
		Transform lRemainTime = ((GameObject)Resources.Load("Prefabs0/Shop/ShopOfferRemainTime", typeof(GameObject))).transform;
		lRemainTime.SetParent(lOfferItem.transform);
		lOfferItem.vTextRemainTime.transform.SetParent(lRemainTime);
		KeyText(((SpecialOfferPopup)Resources.Load("Prefabs0/Popup/Popup_SpecialOffer", typeof(SpecialOfferPopup))).vSpeicalOfferItems[0].vOfferReward.vTextRewardInfo);
		SkillTexts(((PurchaseCharPopup)Resources.Load("Prefabs0/Shop/Popup_PurchaseChar", typeof(PurchaseCharPopup))).vCharacterCommonInfo.vInfoSkill);
		AccItem lAccItem = (AccItem)Resources.Load("Prefabs0/Accessory/AccItem", typeof(AccItem));
		lAccItem.vButton.onClick.AddListener(lAccItem.OnClickAccItem);
	}

	/// The item name of a shop prefab is a localised text.
	static void KeyText(Text pText)
	{
		if (pText.GetComponent<LocalizingText>() == null) pText.gameObject.AddComponent<LocalizingText>().vText = pText;
	}

	/// A character popup's skill names are localised texts.
	static void SkillTexts(MenuCharacterInfoSkill[] pSkills)
	{
		foreach (MenuCharacterInfoSkill k in pSkills) k.vSkillName.AddComponent<LocalizingText>().vText = k.vSkillName.AddComponent<Text>();
	}

	/// Shop slots named pName0.. (press them to buy), each with its four content panels and its special panel's
	/// remaining time, discount and purchase limit, each text inside its own panel.
	static ShopItem[] ShopSlots(GameObject pParent, string pName, int pCount)
	{
		ShopItem[] l = new ShopItem[pCount];
		for (int i = 0; i < pCount; i++)
		{
			ShopItem s = l[i] = Part<ShopItem>(pParent, pName + i);
			s.vButtonBuy = s.gameObject.AddComponent<Button>();
			s.vButtonBuy.onClick.AddListener(s.OnClickPurchase);
			s.vTextItemName = Part<Text>(s.gameObject, "ItemName");
			s.vTextItemName.gameObject.AddComponent<LocalizingText>().vText = s.vTextItemName;
			s.vPanelCharacter = Part<ShopItemContent>(s.gameObject, "PanelCharacter").gameObject;
			s.vPanelGold = Part<ShopItemContent>(s.gameObject, "PanelGold").gameObject;
			s.vPanelDiamond = Part<ShopItemContent>(s.gameObject, "PanelDiamond").gameObject;
			s.vPanelPackage = Part<ShopItemContent>(s.gameObject, "PanelPackage").gameObject;
			ShopItem.ItemSpecial k = s.vItemSpecial = new ShopItem.ItemSpecial { vPanelSpecial = Part(s.gameObject, "vPanelSpecial") };
			k.vTextRemainTime = Part<Text>(k.vPanelRemainTime = Part(k.vPanelSpecial, "vPanelRemainTime"), "vTextRemainTime");
			k.vTextDisCount = Part<Text>(k.vPanelDisCount = Part(k.vPanelSpecial, "vPanelDisCount"), "vTextDisCount");
			k.vTextLimitCount = Part<Text>(k.vPanelLimitCount = Part(k.vPanelSpecial, "vPanelLimitCount"), "vTextLimitCount");
		}
		return l;
	}

	/// The character's accessory slots: necklace, left ring, right ring (the order of JumpAccSpec.Parts).
	static MenuCharacterAccessoryPanel CharAccPanel(GameObject pParent, GameObject pTemplates)
	{
		MenuCharacterAccessoryPanel p = Part<MenuCharacterAccessoryPanel>(pParent, "CharAccPanel");
		p.vResourceAccInventory = Part<AccInventoryPanel>(pTemplates, "AccInventory").gameObject;
		p.vCharAccButtons = new CharAccButton[3];
		for (int i = 0; i < 3; i++)
		{
			CharAccButton b = p.vCharAccButtons[i] = Part<CharAccButton>(p.gameObject, "CharAcc" + (JumpAccSpec.Parts)(i + 1));
			b.vParts = (JumpAccSpec.Parts)(i + 1);
			b.gameObject.AddComponent<Button>().onClick.AddListener(() => p.OnClickAccParts(b));
		}
		return p;
	}
}

// The BattleLobby scene (shared/notes/FLOW.md §1.4): PVPLobbyMgr with its contents, the five under-buttons and the
// menu panels, the socket, the top bar, notices, popup root and the named objects the code looks up.
using System.Collections.Generic;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Builds the lobby under CanvasTransRoot, then the manager's contents, under-buttons and
	/// panels. It ends by calling LobbyShop, LobbyFriends, LobbyRewards and LobbyPrefabs in that
	/// order. Those calls look up what is built here, such as the shop and accessory panels found
	/// with GetComponentsInChildren, and LobbyRewards walking vMenuPanel, so they must come last.
	/// </summary>
	static void BattleLobby()
	{
		Root<GameSocketNetwork>("GameSocketNetwork").gameObject.AddComponent<SocketIOComponent>();
		GameObject lCanvas = Root<Canvas>("CanvasTransRoot").gameObject;
		// These objects are made by name only; no reference to them is kept.
		Part(lCanvas, "BottomSection");
		Part(lCanvas, "MainCanvas_Depth0");
		Part(lCanvas, "DepthCanvas");
		Part(lCanvas, "CommonCharacterObj");
		Part(lCanvas, "CharacterSelectRootTarget");
		Part<PopUpManager>(lCanvas, "PopUpManager");
		Part<NetworkStatus>(lCanvas, "NetworkStatus");
		TopUserInfo lTop = Part<TopUserInfo>(lCanvas, "TopUserInfo");
		lTop.vPortrait = Part<RawImage>(lTop.gameObject, "vPortrait");
		lTop.vPortrait.gameObject.AddComponent<DownloadProfileImage>();
		lTop.vGoldCount = Part<Text>(lTop.gameObject, "vGoldCount");
		lTop.vCashCount = Part<Text>(lTop.gameObject, "vCashCount");
		lTop.vGoldCount.gameObject.AddComponent<NumberAction>();
		lTop.vCashCount.gameObject.AddComponent<NumberAction>();
		QuestNotice lNotice = Part<QuestNotice>(lCanvas, "QuestNotice");
		Part<QuestNoticeAchievement>(lNotice.vNotice = Part(lNotice.gameObject, "vNotice"), "QuestNoticeAchievement");
		// vNotice is the GameObject of a Text named SystemNoticeText, a child of the canvas rather
		// than of the notice.
		Part<SystemNotice>(lCanvas, "SystemNotice").vNotice = Part<Text>(lCanvas, "SystemNoticeText").gameObject;
		Part<BoxRewardOpenMgr>(lCanvas, "BoxRewardOpenMgr");
		GameObject lPanels = Part(lCanvas, "MenuPanels");

		PVPLobbyMgr lMgr = Part<PVPLobbyMgr>(lCanvas, "PVPLobbyMgr");
		// The contents object is a plain instance. Its lists start empty so the loop and panel
		// adds below can append to them.
		LobbyManagerContents c = lMgr.vContents = new LobbyManagerContents();
		c.vUnderButtonPos = new List<GameObject>();
		c.vUnderButtons = new List<PvpButtonUnder>();
		c.vMenuPanel = new List<GameObject>();
		GameObject lUnder = Part(lCanvas, "UnderButtons");
		// This order sets each under-button's index (MoreGame 0, Shop 1, Matching 2, CharacterInfo
		// 3, Accessory 4). The panels are added to vMenuPanel in the same order below.
		PvpButton.PvpButtonType[] lTypes = { PvpButton.PvpButtonType.MoreGame, PvpButton.PvpButtonType.Shop, PvpButton.PvpButtonType.Matching, PvpButton.PvpButtonType.CharacterInfo, PvpButton.PvpButtonType.Accessory };
		for (int i = 0; i < lTypes.Length; i++)
		{
			GameObject lPos = Part(lUnder, "UnderButtonPos" + i);
			Part(lPos, "Left");
			Part(lPos, "Right");
			c.vUnderButtonPos.Add(lPos);
			// The button goes under the position's first child, not the position itself, and is
			// named from the enum, for example Button_Shop.
			PvpButtonUnder b = Part<PvpButtonUnder>(lPos.transform.GetChild(0).gameObject, "Button_" + lTypes[i]);
			b.index = i;
			b.vButtonType = lTypes[i];
			c.vUnderButtons.Add(b);
		}
		ButtonAlarmExecutor lEnable = Part<ButtonAlarmExecutor>(lCanvas, "ButtonAlarmExecutor");
		lEnable.vEnableType = ButtonEnableAlarm.E_ENABLE_TYPE.E_POPUP_FLOW;
		// The array is made after the loop, so it holds the GameObjects of all five under-buttons.
		lEnable.vButtons = c.vUnderButtons.ConvertAll(b => b.gameObject).ToArray();
		lMgr.vBGPos = Part<SlideObject>(lCanvas, "BGPos").transform;
		lMgr.toggleSection = new[] { Part(lCanvas, "ToggleSection") };

		// LobbyPanel deactivates each panel. The match panel is made with Part directly, so it is
		// the only one left active.
		c.vMenuPanel.Add(LobbyPanel<MoreGameMgr>(lPanels, "MoreGame").gameObject);
		c.vMenuPanel.Add(LobbyPanel<LobbyMenuShop>(lPanels, "LobbyMenuShop").gameObject);
		LobbyMenuMatch lMatch = Part<LobbyMenuMatch>(lPanels, "LobbyMenuMatch");
		c.vMenuPanel.Add(lMatch.gameObject);
		LobbyMenuCharacter lCharacter = LobbyPanel<LobbyMenuCharacter>(lPanels, "LobbyMenuCharacter");
		c.vMenuPanel.Add(lCharacter.gameObject);
		lCharacter.vUpgradeSuccess = Part<UpgradeSuccess>(lCharacter.gameObject, "UpgradeSuccess");
		lCharacter.vUpgradeFail = Part<UpgradeFail>(lCharacter.gameObject, "UpgradeFail");
		// Both upgrade results get a four-slot cut-scene image array and start inactive.
		foreach (UpgradeCharacter u in new UpgradeCharacter[] { lCharacter.vUpgradeSuccess, lCharacter.vUpgradeFail })
		{
			u.vCutScene = new Image[4];
			u.gameObject.SetActive(false);
		}
		c.vMenuPanel.Add(LobbyPanel<LobbyMenuAccGachaCraft>(lPanels, "LobbyMenuAccGachaCraft").gameObject);

		LobbyMenuStage lStage = lMatch.vStage = Part<LobbyMenuStage>(lMatch.gameObject, "LobbyMenuStage");
		lStage.vEnableType = ButtonEnableAlarm.E_ENABLE_TYPE.E_POPUP_FLOW;
		lStage.vContents = new LobbyMenuStage.LobbyMenuStageContents();
		lStage.vContents.StagePrefab = (PvpLobbyStageInfo)Resources.Load("Prefabs0/Lobby/StagePortrait", typeof(PvpLobbyStageInfo));
		// The null check lets a repeated call pass once the prefab's child is already gone.
		if (lStage.vContents.StagePrefab.vTopUserInfo != null) Object.DestroyImmediate(lStage.vContents.StagePrefab.vTopUserInfo.gameObject);
		lStage.stageModelRoot = (GameObject)Resources.Load("Prefabs0/Lobby/StageModelRoot", typeof(GameObject));
		StageModelRoot lModel = lStage.stageModelRoot.GetComponent<StageModelRoot>();
		if (lModel.pvpLobbyStageInfo != null) Object.DestroyImmediate(lModel.pvpLobbyStageInfo.gameObject);
		lMatch.vSelectStageLists = new List<GameObject> { lStage.gameObject };

		GameObject lSelectRoot = Part(lMatch.gameObject, "SelectCharacter");
		lSelectRoot.SetActive(false);
		LobbyMenuSelectCharacter lSelect = lMatch.vSelectCharacter = Part<LobbyMenuSelectCharacter>(lSelectRoot, "LobbyMenuSelectCharacter");
		lSelect.aLobbyMenuMatch = lMatch;
		lSelect.vSelectCharacterPrefab = (LobbyCharacterSelectItem)Resources.Load("Prefabs0/Lobby/CharacterSelectItem", typeof(LobbyCharacterSelectItem));
		lSelect.vIconRootList = new List<GameObject>();
		// Five icon roots, IconRoot0 to IconRoot4, and four name tag sprites below.
		for (int i = 0; i < 5; i++) lSelect.vIconRootList.Add(Part(lSelect.gameObject, "IconRoot" + i));
		lSelect.vUpgradeGaugeInfo = new MenuCharacterInfoUpgradeGauge { vFactor = Part<Text>(lSelect.gameObject, "vFactor").gameObject };
		// KeyLabel puts a localised Text in place; only its GameObject is kept here.
		lSelect.vCharacterName = KeyLabel(lSelect.gameObject, "vCharacterName").gameObject;
		lSelect.vNameTagList = new List<Sprite>();
		for (int i = 0; i < 4; i++) lSelect.vNameTagList.Add(new Sprite());
		GameObject lSelect3D = Part(lSelectRoot, "Select3D");
		lSelect3D.SetActive(false);
		// The list holds the inactive select root, its SelectTop child and the inactive Select3D.
		lMatch.vSelectCharacterLists = new List<GameObject> { lSelectRoot, Part(lSelectRoot, "SelectTop"), lSelect3D };
		LobbyShop(lCanvas);
		LobbyFriends();
		LobbyRewards(lMgr);
		LobbyPrefabs();
	}

	/// A lobby menu panel other than the main one: inactive until its under-button slides it in.
	static T LobbyPanel<T>(GameObject pParent, string pName) where T : Component
	{
		// The panel is deactivated before being returned, so callers get it already hidden.
		T lPanel = Part<T>(pParent, pName);
		lPanel.gameObject.SetActive(false);
		return lPanel;
	}
}

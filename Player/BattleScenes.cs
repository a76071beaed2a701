// The Matching and BattleStage scenes (shared/notes/FLOW.md §1.5, §1.6). Matching: MatchingMgr with its two user
// cards, the game-end cards, buttons wired to its public handlers, MatchingControl, the find timer and the socket.
// BattleStage: Stage (its Awake adds StageFingerProtocol, or StageLocalProtocol in the tutorial), StageView, StageMap
// with pools and a block root per layer, StageUi_UGUI with a HUD and height slider per player, and the touch area on top.
using SocketIO;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Builds the Matching scene in a fixed order: the socket, the depth-0 canvas with its popup
	/// manager and network status, the tutorial prefab setup, then every MatchingMgr field, and
	/// last MatchingControl, which is only handed the manager once all of that manager's fields are
	/// set.
	/// </summary>
	static void Matching()
	{
		Root<GameSocketNetwork>("GameSocketNetwork").gameObject.AddComponent<SocketIOComponent>();
		GameObject lCanvas = Root<Canvas>("MainCanvas_Depth0").gameObject;
		Part<PopUpManager>(lCanvas, "PopUpManager");
		Part<NetworkStatus>(lCanvas, "NetworkStatus");
		// TutorialPrefabs registers the setup for each tutorial prefab, so it runs before anything
		// in this scene loads one.
		TutorialPrefabs();

		MatchingMgr lMgr = Part<MatchingMgr>(lCanvas, "MatchingMgr");
		// The array is sized to two before the loop fills it; index 0 is named MyInfo and index 1
		// OppInfo.
		lMgr.vUserInfo = new MatchingUserInfo[2];
		for (int i = 0; i < 2; i++)
		{
			MatchingUserInfo u = lMgr.vUserInfo[i] = Part<MatchingUserInfo>(lMgr.gameObject, i == 0 ? "MyInfo" : "OppInfo");
			u.cashCount = Part<Text>(u.gameObject, "cashCount");
			u.cashCount.gameObject.AddComponent<NumberAction>();
			u.portrait = Part<RawImage>(u.gameObject, "portrait");
			u.portrait.gameObject.AddComponent<DownloadProfileImage>();
			u.vAccPanel = Part<MenuCharacterAccessoryPanel>(u.gameObject, "vAccPanel");
			u.vAccPanel.gameObject.AddComponent<AccItemTooltipController>();
			u.vAccPanel.gameObject.AddComponent<Animator>();
			// Both cards load the bubble message prefab from the same Resources path.
			u.vBubbleMsgPrefab = (GameObject)Resources.Load("Prefabs0/Matching/BubbleMsg", typeof(GameObject));
		}
		lMgr.vArrPlayerInfo = new GameEndPlayerInfo[2];
		for (int i = 0; i < 2; i++)
		{
			// The game-end cards are named by appending the index, so they are GameEndPlayerInfo0
			// and GameEndPlayerInfo1.
			GameEndPlayerInfo e = lMgr.vArrPlayerInfo[i] = Part<GameEndPlayerInfo>(lMgr.gameObject, "GameEndPlayerInfo" + i);
			e.vPortrait = Part<RawImage>(e.gameObject, "vPortrait");
			e.vPortrait.gameObject.AddComponent<DownloadProfileImage>();
		}
		lMgr.stageName = Part<Text>(lMgr.gameObject, "stageName");
		lMgr.stageName.gameObject.AddComponent<LocalizingText>();
		// The assignment inside the call stores the plain object in myChallenge, and a Text named
		// Text is placed under it; that Text is not kept in any field.
		Part<Text>(lMgr.myChallenge = Part(lMgr.gameObject, "myChallenge"), "Text");
		Part<Text>(lMgr.sentRequestFriend = Part(lMgr.gameObject, "sentRequestFriend"), "Text");
		lMgr.questNotice = Part<QuestNotice>(lMgr.gameObject, "questNotice").gameObject;
		// Each Button call wires the named child to one of the manager's public handlers and
		// stores the result in the matching manager field.
		lMgr.buttonRematch = Button(lMgr.gameObject, "buttonRematch", lMgr.Remaching);
		lMgr.buttonFind = Button(lMgr.gameObject, "buttonFind", lMgr.FindPlayer);
		lMgr.buttonCancle = Button(lMgr.gameObject, "buttonCancle", lMgr.ExitMatching);
		lMgr.buttonAddFriend = Button(lMgr.gameObject, "buttonAddFriend", lMgr.AddFriend);
		// Only the GameObject of the timer is kept, not its MatchingFindTimer component.
		lMgr.vFindTime = Part<MatchingFindTimer>(lMgr.gameObject, "vFindTime").gameObject;

		MatchingControl lControl = Part<MatchingControl>(lCanvas, "MatchingControl");
		lControl.vMatchingMgr = lMgr;
	}

	static void BattleStage()
	{
		Root<GameSocketNetwork>("GameSocketNetwork").gameObject.AddComponent<SocketIOComponent>();
		// Both counts are read once, so every per-layer array (view offsets, block roots) and
		// every per-player array (HUDs, height sliders) agrees in length.
		int lLayers = GameConfig.get.aBlockLayerCount, lPlayers = GameConfig.get.aMaxPlayerCount;
		TutorialPrefabs();
		Stage lStage = Root<Stage>("Stage");
		lStage.vPlayerRoot = Part(lStage.gameObject, "PlayerRoot").transform;

		StageView lView = lStage.vView = Part<StageView>(lStage.gameObject, "StageView");
		// The view, the map and the UI each get a vStage reference back to this same Stage.
		lView.vStage = lStage;
		float[] lOffsets = new float[lLayers];
		// The offsets are resized to the layer count, keeping existing values up to the shorter
		// length. With 3 stored offsets and 5 layers, the first 3 are copied and the last 2 are 0.
		// With 5 stored and 3 layers, only the first 3 survive.
		System.Array.Copy(lView.vLayerScrollViewOffsets, lOffsets, Mathf.Min(lLayers, lView.vLayerScrollViewOffsets.Length));
		lView.vLayerScrollViewOffsets = lOffsets;

		StageMap lMap = lStage.vMap = Part<StageMap>(lStage.gameObject, "StageMap");
		lMap.vStage = lStage;
		lMap.vBlockRoots = new Transform[lLayers];
		// There is one root per layer, named BlockRoot0 up to BlockRoot(n-1), and index i is layer
		// i.
		for (int i = 0; i < lLayers; i++) lMap.vBlockRoots[i] = Part(lMap.gameObject, "BlockRoot" + i).transform;
		lMap.vScreenFxRenderer = Part<SpriteRenderer>(lMap.gameObject, "vScreenFxRenderer");
		lMap.vScreenFx2Renderer = Part<MeshRenderer>(lMap.gameObject, "vScreenFx2Renderer");
		// The renderer's materials become a one-element array holding the ScreenFx2 material
		// loaded from Resources.
		lMap.vScreenFx2Renderer.materials = new[] { (Material)Resources.Load("ScreenFx2", typeof(Material)) };

		lStage.vFxManager = Part<StageFxManager>(lStage.gameObject, "StageFxManager");
		lStage.stagePlayerSkillControl = Part<StagePlayerSkillControl>(lStage.gameObject, "StagePlayerSkillControl");
		lStage.stagePlayerSkillControl.oppCamera = Part<Camera>(lStage.stagePlayerSkillControl.gameObject, "OpponentSkillCam");
		lStage.stagePlayerSkillControl.oppCamera.gameObject.AddComponent<Animator>();

		GameObject lCanvas = Root<Canvas>("MainCanvas_Depth0").gameObject;
		Part<PopUpManager>(lCanvas, "PopUpManager");
		// The UI sits on the canvas, not under Stage; the two are joined only through vUi and
		// vStage.
		StageUi_UGUI lUi = lStage.vUi = Part<StageUi_UGUI>(lCanvas, "StageUi_UGUI");
		lUi.vStage = lStage;
		lUi.vPlayerHuds = new StagePlayerHud_UGUI[lPlayers];
		lUi.vPlayerHeightSliders = new StagePlayerHeightSlider_UGUI[lPlayers];
		for (int i = 0; i < lPlayers; i++)
		{
			lUi.vPlayerHuds[i] = Part<StagePlayerHud_UGUI>(lUi.gameObject, "PlayerHud" + i);
			// For player i, the HUD is PlayerHud{i} and the slider is HeightSlider{i}. Each slider
			// holds one child Slider, also named HeightSlider.
			StagePlayerHeightSlider_UGUI s = lUi.vPlayerHeightSliders[i] = Part<StagePlayerHeightSlider_UGUI>(lUi.gameObject, "HeightSlider" + i);
			s.gameObject.AddComponent<Animator>();
			s.vHeightSliders = new[] { Part<Slider>(s.gameObject, "HeightSlider") };
			// Two Sprite objects with no texture, and two colours: white, then grey at half
			// intensity.
			s.vGauge = new[] { new Sprite(), new Sprite() };
			s.sliderColor = new[] { Color.white, new Color(0.5f, 0.5f, 0.5f) };
			s.vPortrait = Part<RawImage>(s.gameObject, "vPortrait");
			s.vPortrait.gameObject.AddComponent<DownloadProfileImage>();
		}
		StageEmoticonMgr lEmoticons = lUi.vEmoticonMgr = Part<StageEmoticonMgr>(lUi.gameObject, "StageEmoticonMgr");
		lEmoticons.vStageUi = lUi;
		// The prefab count is the length of the PlayStart spec's aEmoticonPercent. If it holds 4
		// entries, Emoticon_0 to Emoticon_3 are loaded, one per index.
		int lEmoticonCount = CSVTableSingleton<JumpMatchingEmoticonTable>.get.GetSpec(JumpMatchingEmoticonSpec.InvokeType.PlayStart).aEmoticonPercent.Length;
		lEmoticons.vArrEmoticonPrefab = new GameObject[lEmoticonCount];
		for (int i = 0; i < lEmoticonCount; i++) lEmoticons.vArrEmoticonPrefab[i] = (GameObject)Resources.Load("Prefabs0/Emoticons/Emoticon_" + i, typeof(GameObject));
		lUi.vGameEndCounter = Part<StageGameEndCounter>(lUi.gameObject, "StageGameEndCounter");
		lUi.vGameOverPopUp = Part<StageUIPVPOverPopUp_UGUI>(lUi.gameObject, "StageUIPVPOverPopUp_UGUI");
		// The game-over popup, the start count and the bottom message are all deactivated straight
		// after being created, so they start hidden.
		lUi.vGameOverPopUp.gameObject.SetActive(false);
		lUi.vTouchInput = Part<StageTouchInput>(lUi.gameObject, "StageTouchInput");
		// The count comes from StageTouchInput's own vMaxInputCount. The roots are TouchEffect0
		// onward under that object.
		lUi.vTouchInput.vTouchEffectRoots = new Transform[lUi.vTouchInput.vMaxInputCount];
		for (int i = 0; i < lUi.vTouchInput.vMaxInputCount; i++) lUi.vTouchInput.vTouchEffectRoots[i] = Part(lUi.vTouchInput.gameObject, "TouchEffect" + i).transform;
		lUi.vGameStartCount = Part(lUi.gameObject, "vGameStartCount");
		lUi.vGameStartCount.SetActive(false);
		lUi.vBottomMessageObj = Part(lUi.gameObject, "vBottomMessageObj");
		lUi.vBottomMessageObj.SetActive(false);
		// The charge area goes on the canvas and is given only its Stage.
		Part<StageChargeArea>(lCanvas, "StageChargeArea").vStage = lStage;

		// The first tutorial of variant 2 opens with the pages popup; closing it puts the mission under CanvasTransRoot.
		Root<Canvas>("CanvasTransRoot");
		// All three must hold: tutorial mode, the first tutorial, and the variant setting equal to
		// 2. Otherwise no popup is built.
		if (GameManager.main.aGameMode == GameMode.Tutorial && GameManager.main.vUserData.IsFirstTutorial() && GameConfig.get.aUseBETutorialVersion2 == 2)
		{
			TutorialBEPopup lPopup = Part<TutorialBEPopup>(lCanvas, "TutorialBEPopup");
			lPopup.vObject = lPopup.gameObject.AddComponent<CanvasGroup>();
			lPopup.vPageRoot = Part(lPopup.gameObject, "vPageRoot").transform;
			// Both page arrays get four entries; their elements are not filled in here.
			lPopup.vPageObjects = new Transform[4];
			lPopup.vPageMarkObjects = new GameObject[4];
			Part<TutorialBEPopupInput>(lPopup.gameObject, "TutorialBEPopupInput");
		}
	}
}

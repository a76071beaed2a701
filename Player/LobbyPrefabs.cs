// What the lobby's prefab files cannot list (values, two components of one game type, a phase per table row): the
// reward effect's flight, the accessory info's labels, the options' language row and the tutorials' steps.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void LobbyPrefabs()
	{
		// Each coin of a reward spreads for 0.3-0.6 s, stops 0.1 s and flies to the top bar's counter in about half a
		// second, shrinking to half on the way; the first to arrive counts the top bar up to the new total.
		Engine.RegisterPrefab("Prefabs0/Reward/RewardEffect", g =>
		{
			RewardEffect r = g.GetComponent<RewardEffect>();
			r.vSetupInfo = new RewardEffectSetupInfo
			{
				fStartPowerMin = 200, fStartPowerMax = 400, fAngleMin = 0, fAngleMax = 360, fGravity = -9.8f,
				fDisappearTimeMin = 0.3f, fDisappearTimeMax = 0.6f, fStopTime = 0.1f, fV1Power = 100, fV1Angle = 30, fV2Power = 50, fV2Angle = 60,
				fDeltaTimeMin = 0.04f, fDeltaTimeMax = 0.06f, fDeltaScaleStartFactor = 0.5f, fDeltaScaleTargetSize = 0.5f,
			};
			r.vScaleVecList[0] = Vector3.one;
		});

		// The item name and the character name, each its own label.
		Engine.RegisterPrefab("Prefabs0/Accessory/AccInfo", g =>
		{
			AccInfoPanel p = g.GetComponent<AccInfoPanel>();
			p.vName = KeyLabel(g, "vName");
			p.vCharacter = KeyLabel(g, "vCharacter");
		});
		// A language row of the options: its touch picks its language.
		Engine.RegisterPrefab("Prefabs0/Popup/OptionLanguageItem", g => g.GetComponent<Button>().onClick.AddListener(g.GetComponent<OptionLanguageItem>().OnClickSelectLanguage));
		TutorialPrefabs();
	}

	/// The tutorials' steps, set up by each scene that shows them (the lobby, the result, the stage) before one is loaded:
	/// TutorialManager's steps in the lobby, the result's (Tutorial_Prefab_1, a lost tutorial match) and the stage's, each
	/// with its step id and, under its phaseRoot, one phase a TutorialCSV row of that id. A phase, hidden until the control
	/// shows it, holds its own CanvasGroup, which the control turns on; its touch hint is the button that goes on
	/// (TutorialPhase.OnClickNextTutorial; on the steps that pause the stage OnClickFirstTutorial, which lifts the pause and
	/// leaves the next phase to the row's function); no phase zooms the camera.
	static void TutorialPrefabs()
	{
		Dictionary<string, int> lTutorials = new Dictionary<string, int>
		{
			{ "RefillGold", 20 }, { "ForceEnterMatch", 21 }, { "TutorialEnd", 31 }, { "TreasureBox", 40 }, { "TreasureBox2", 50 },
			{ "FirstMaxLevel", 10000 }, { "EquipAcc", 10001 }, { "Craft", 20000 }, { "Craft2", 20001 }, { "1", 1 },
			{ "v2_SkillInfo", 12 }, { "v2_Combo10Fail", 13 }, { "v2_Revive", 14 }, { "v3_ComboMiss_NoPause", 9998 }, { "v2_Revive_NoPause", 9999 },
		};
		HashSet<int> lPausing = new HashSet<int> { 12, 13, 14 };
		foreach (KeyValuePair<string, int> t in lTutorials)
		{
			string lPath = "Prefabs0/Tutorial/Tutorial_Prefab_" + t.Key;
			Engine.RegisterPrefab(lPath, g =>
			{
				TutorialUIControl c = g.GetComponent<TutorialUIControl>();
				c.vTutorialID = t.Value;
				c.phaseRoot = Part(g, "phaseRoot");
				for (int i = 0; i < JumpTutorialSpecTable.get.GetSpec(t.Value).Count; i++)
				{
					TutorialPhase p = Part<TutorialPhase>(c.phaseRoot, "TutorialPhase" + i);
					p.canvasGroup = p.gameObject.AddComponent<CanvasGroup>();
					p.vTouch = Button(p.gameObject, "vTouch", lPausing.Contains(t.Value) ? p.OnClickFirstTutorial : p.OnClickNextTutorial);
					p.gameObject.SetActive(false);
				}
			});
			foreach (TutorialPhase p in ((GameObject)Resources.Load(lPath, typeof(GameObject))).GetComponentsInChildren<TutorialPhase>(true)) p.camDestination = null;
		}
	}

	/// A label showing a localised text.
	static LocalizingText KeyLabel(GameObject pParent, string pName)
	{
		Text t = Part<Text>(pParent, pName);
		KeyText(t);
		return t.GetComponent<LocalizingText>();
	}
}

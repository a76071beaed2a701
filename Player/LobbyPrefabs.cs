// What the lobby's prefab files cannot list (values, two components of one game type): the reward effect's flight and
// the accessory info's labels.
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
	}

	/// A label showing a localised text.
	static LocalizingText KeyLabel(GameObject pParent, string pName)
	{
		Text t = Part<Text>(pParent, pName);
		LocalizingText k = t.gameObject.AddComponent<LocalizingText>();
		k.vText = t;
		return k;
	}
}

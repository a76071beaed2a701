/*
 * Describes one accessory: identity and icon, work category, grade, part, character, upgrade
 * level, craft and dismantle points, and its condition and effect objects. The text helpers build
 * localization keys from aStringId using fixed prefixes and look the text up in LocalizingTable.
 * They then replace placeholders with values from aEffect and aCondition. Grade-indexed static
 * arrays give each of the five grades a localization key and a color, and these are combined into
 * a bracketed, colored grade label.
 */
using UnityEngine;

public class JumpAccSpec
{
	public enum WorkCategory
	{
		SkillA,
		SkillB,
		NormalJump,
		Delay,
		TrapBlock,
		TrapHole,
		ComboBarrier,
		Mud
	}

	public enum Grade
	{
		Grade_0,
		Grade_1,
		Grade_2,
		Grade_3,
		Grade_4,
		Num
	}

	public enum Parts
	{
		None,
		Necklace,
		Ring,
		Ring_Right,
		End
	}

	public const int UnlockCharUpgrade = 10;

	private static string sCharacterAllLocalizingKey = "AccCharacterAll";

	/// <summary>
	/// Both grade arrays are indexed by (int)Grade, so each must hold five entries matching
	/// Grade_0..Grade_4; Grade.Num would be out of range.
	/// </summary>
	private static string[] sGradeLocalizingKey = new string[5] { "AccGrade_0", "AccGrade_1", "AccGrade_2", "AccGrade_3", "AccGrade_4" };

	private static Color32[] sGradeColor = new Color32[5]
	{
		new Color32(220, 177, 148, 255),
		new Color32(183, 226, 93, 255),
		new Color32(120, 215, 255, 255),
		new Color32(184, 107, 255, 255),
		new Color32(254, 190, 38, 255)
	};

	public int aId { get; internal set; }

	public int aStringId { get; internal set; }

	public string aIconImage { get; internal set; }

	public WorkCategory aWorkCatetory { get; internal set; }

	public Grade aGrade { get; internal set; }

	public Parts aPart { get; internal set; }

	public int aCharNumber { get; internal set; }

	public int aUpgrade { get; internal set; }

	public JumpAccOptionCondition aCondition { get; internal set; }

	public JumpAccOptionEffect aEffect { get; internal set; }

	public int aCraftPoint { get; internal set; }

	public int aDismantlePoint { get; internal set; }

	public int aEffectFilter { get; internal set; }

	/// <summary>
	/// True for Grade_3 and Grade_4 only.
	/// </summary>
	public bool aAlwaysGradeEffect => aGrade >= Grade.Grade_3;

	public JumpAccSpec()
	{
		// Both objects are created up front, so the table loader can call Set on them directly.
		aCondition = new JumpAccOptionCondition();
		aEffect = new JumpAccOptionEffect();
	}

	public string GetAccNameLocalizingKey()
	{
		// For example, aStringId 12 gives the key "AccN_12".
		return $"AccN_{aStringId}";
	}

	public string GetShortEffectString()
	{
		string localizingText = LocalizingTable.get.GetLocalizingText($"AccP_{aStringId}");
		// Only {Effect_Value_0} is replaced, using whichever value GetEffectValueString returns.
		localizingText = localizingText.Replace("{Effect_Value_0}", aEffect.GetEffectValueString());
		return localizingText;
	}

	public string GetShortConditionString()
	{
		string localizingText = LocalizingTable.get.GetLocalizingText($"AccPc_{aStringId}");
		// When there is no condition at an index, the placeholder is replaced with an empty
		// string.
		localizingText = localizingText.Replace("{Condition_Value_0}", aCondition.GetConditionValueString(0));
		localizingText = localizingText.Replace("{Condition_Value_1}", aCondition.GetConditionValueString(1));
		return localizingText;
	}

	public string GetGradeLocalizingKey()
	{
		return GetGradeLocalizingKey(aGrade);
	}

	public string GetGradeBraceString()
	{
		// For Grade_1, the color (183,226,93,255) becomes "B7E25DFF", giving
		// "<color=#B7E25DFF>[text]</color>".
		return $"<color=#{ColorUtility.ToHtmlStringRGBA(sGradeColor[(int)aGrade])}>[{LocalizingTable.get.GetLocalizingText(GetGradeLocalizingKey())}]</color>";
	}

	public string GetCharacterLocalizingKey()
	{
		// A character number of 0 means the accessory applies to every character and uses the
		// shared key. Otherwise the key comes from the character's base costume spec.
		if (aCharNumber == 0)
		{
			return sCharacterAllLocalizingKey;
		}
		return JumpCharacterSpecTable.get.FindSpec(aCharNumber).aBaseCostumeSpec.aLabelKey;
	}

	public string GetEffectString()
	{
		// Same substitution as GetShortEffectString, but reads the "AccE_" text.
		string localizingText = LocalizingTable.get.GetLocalizingText($"AccE_{aStringId}");
		localizingText = localizingText.Replace("{Effect_Value_0}", aEffect.GetEffectValueString());
		return localizingText;
	}

	public string GetConditionString()
	{
		// Same as GetShortConditionString, but reads the "AccC_" text.
		string localizingText = LocalizingTable.get.GetLocalizingText($"AccC_{aStringId}");
		localizingText = localizingText.Replace("{Condition_Value_0}", aCondition.GetConditionValueString(0));
		localizingText = localizingText.Replace("{Condition_Value_1}", aCondition.GetConditionValueString(1));
		return localizingText;
	}

	public static string GetPartsLocalizingKey(Parts pParts)
	{
		// Every part other than Necklace, including None and Ring_Right, gets the ring key.
		if (pParts == Parts.Necklace)
		{
			return "Acc_Parts_Necklace";
		}
		return "Acc_Parts_Ring";
	}

	public static string GetGradeLocalizingKey(Grade pGrade)
	{
		return sGradeLocalizingKey[(int)pGrade];
	}

	public static string GetGradeBraceString(Grade pGrade)
	{
		// Static form of the instance method, for callers that hold only a Grade.
		return $"<color=#{ColorUtility.ToHtmlStringRGBA(sGradeColor[(int)pGrade])}>[{LocalizingTable.get.GetLocalizingText(GetGradeLocalizingKey(pGrade))}]</color>";
	}
}

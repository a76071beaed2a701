/*
 * Stores an accessory's effect values by EffectType. Get returns 0 for any type not present, and
 * Set ignores None and overwrites a type that is already there.
 */
using System.Collections.Generic;

public class JumpAccOptionEffect
{
	public enum EffectType
	{
		None,
		JumpDistance,
		JumpSpeedPercent,
		SpringSpeedPercent,
		Delay,
		Combo,
		TrapBlockPass,
		TrapHoleFix,
		MudPass,
		ComboBarrier
	}

	public Dictionary<EffectType, int> aEffects { get; internal set; }

	public JumpAccOptionEffect()
	{
		aEffects = new Dictionary<EffectType, int>();
	}

	public int Get(EffectType pType)
	{
		if (aEffects.ContainsKey(pType))
		{
			return aEffects[pType];
		}
		return 0;
	}

	public void Set(EffectType pType, int pValue)
	{
		if (pType != 0)
		{
			aEffects[pType] = pValue;
		}
	}

	public string GetEffectValueString()
	{
		// Returns only the value of the first entry the enumeration yields, or an empty string
		// when there are no effects.
		foreach (KeyValuePair<EffectType, int> aEffect in aEffects)
		{
			return aEffect.Value.ToString();
		}
		return string.Empty;
	}
}

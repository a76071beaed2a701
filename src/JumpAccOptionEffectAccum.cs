/*
 * Sums effect values from several accessory specs into one effect set and keeps those specs in a
 * list sorted highest grade first.
 */
using System.Collections.Generic;

public class JumpAccOptionEffectAccum : JumpAccOptionEffect
{
	public List<JumpAccSpec> aAccSpecList { get; private set; }

	public void Accumulate(JumpAccSpec pAccSpec)
	{
		// Created lazily, so aAccSpecList stays null until the first Accumulate call.
		if (aAccSpecList == null)
		{
			aAccSpecList = new List<JumpAccSpec>();
		}
		aAccSpecList.Add(pAccSpec);
		foreach (KeyValuePair<EffectType, int> aEffect in pAccSpec.aEffect.aEffects)
		{
			EffectType key = aEffect.Key;
			if (aEffects.ContainsKey(key))
			{
				aEffects[key] = aEffects[key] + aEffect.Value;
			}
			else
			{
				Set(key, aEffect.Value);
			}
		}
		aAccSpecList.Sort((JumpAccSpec l, JumpAccSpec r) => r.aGrade.CompareTo(l.aGrade));
	}
}

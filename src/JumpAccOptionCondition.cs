/*
 * Holds an accessory's probability threshold and a list of conditions, each comparing one game
 * counter against a stored value. CheckCondition first compares a probability value against the
 * threshold. It then reads each condition's counter from the parameter array at its ConditionType
 * number and requires every condition to pass. _Create picks the comparison: ComboBarrierCount
 * needs the counter below the value, NormalJumpCount needs a multiple of it, and the rest need at
 * least the value; a value of 0 passes in every variant.
 */
using System.Collections.Generic;

public class JumpAccOptionCondition
{
	public class AccCondition
	{
		public ConditionType aConditionType;

		public int aValue;

		public virtual bool IsEnable(int pParam)
		{
			// With aValue 50, a parameter of 60 passes and 40 fails.
			if (aValue == 0 || aValue <= pParam)
			{
				return true;
			}
			return false;
		}
	}

	public class AccConditionLow : AccCondition
	{
		public override bool IsEnable(int pParam)
		{
			if (aValue == 0 || aValue > pParam)
			{
				return true;
			}
			return false;
		}
	}

	public class AccConditionMod : AccCondition
	{
		public override bool IsEnable(int pParam)
		{
			// The zero test comes first, which skips the modulo when aValue is 0; with aValue 3,
			// the values 0, 3 and 6 pass.
			if (aValue == 0 || pParam % aValue == 0)
			{
				return true;
			}
			return false;
		}
	}

	public enum ConditionType
	{
		None,
		Height,
		ComboCount,
		ComboBarrierCount,
		NormalJumpCount,
		Num
	}

	public int aProbability { get; internal set; }

	public List<AccCondition> aConditions { get; internal set; }

	public ConditionType aConditionFilter { get; internal set; }

	public JumpAccOptionCondition()
	{
		aConditions = new List<AccCondition>();
	}

	private AccCondition _Create(ConditionType pCondition, int pValue)
	{
		AccCondition accCondition = null;
		switch (pCondition)
		{
		case ConditionType.ComboBarrierCount:
			accCondition = new AccConditionLow();
			break;
		case ConditionType.NormalJumpCount:
			accCondition = new AccConditionMod();
			break;
		default:
			accCondition = new AccCondition();
			break;
		}
		accCondition.aConditionType = pCondition;
		accCondition.aValue = pValue;
		return accCondition;
	}

	public void Set(ConditionType pType, int pValue)
	{
		// Type None is ignored, so an unused CSV slot adds no condition.
		if (pType != 0)
		{
			aConditions.Add(_Create(pType, pValue));
			// The filter keeps the type of the last condition added that is not ComboBarrierCount.
			if (pType != ConditionType.ComboBarrierCount)
			{
				aConditionFilter = pType;
			}
		}
	}

	public bool CheckCondition(int pProbability, int[] pParam)
	{
		// Passes when pProbability is at most aProbability: with aProbability 30, a value of 30
		// passes and 31 fails.
		if (pProbability > aProbability)
		{
			return false;
		}
		for (int i = 0; i < aConditions.Count; i++)
		{
			// pParam is indexed by the enum number, so it needs an entry at every type used;
			// length 5 covers everything up to NormalJumpCount (4).
			if (!aConditions[i].IsEnable(pParam[(int)aConditions[i].aConditionType]))
			{
				return false;
			}
		}
		return true;
	}

	public string GetConditionValueString(int pIndex)
	{
		// Past the end of the list it returns an empty string, so a placeholder for a missing
		// second condition becomes empty.
		if (aConditions.Count > pIndex)
		{
			return aConditions[pIndex].aValue.ToString();
		}
		return string.Empty;
	}
}

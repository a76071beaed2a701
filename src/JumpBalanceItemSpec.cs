/// <summary>
/// Holds one item-balance row for a balance number and height: drop chance, six item-type weights
/// with their cached sum, and duration and strength values for each item kind. GetRandomItemType
/// takes pSyncRandom.Range over the weight sum and walks the first five weights, subtracting each
/// one. For example, with weights 10,20,30,5,5,30 (sum 100), a roll of 35 lands on index 2. Any
/// roll of 70 or more falls through to JumpBoost.
/// </summary>
public class JumpBalanceItemSpec
{
	internal int mItemTypeRatioSum;

	public int aBalanceNo { get; internal set; }

	public int aHeight { get; internal set; }

	public int aItemDropProb { get; internal set; }

	public int[] aItemTypeRatios { get; internal set; }

	public int aSpringDurationTime { get; internal set; }

	public int aSpringChangeRange { get; internal set; }

	public int aSlowDurationTime { get; internal set; }

	public int aSlowSpeedDownScale { get; internal set; }

	public int aComboUpMin { get; internal set; }

	public int aComboUpMax { get; internal set; }

	public int aComboBoostDurationTime { get; internal set; }

	public int aComboBoostValue { get; internal set; }

	public int aBarrierDurationTime { get; internal set; }

	public int aJumpBoostDurationTime { get; internal set; }

	public int aJumpBoostScale { get; internal set; }

	public JumpBalanceItemSpec()
	{
		aItemTypeRatios = new int[6];
	}

	public override string ToString()
	{
		return GetKey(aBalanceNo, aHeight);
	}

	public static string GetKey(int pBalanceNo, int pHeight)
	{
		return $"JumpBalanceItemSpec<[{pBalanceNo}] Height={pHeight}>";
	}

	public JumpMapItemType GetRandomItemType(SyncRandom pSyncRandom)
	{
		int num = pSyncRandom.Range(mItemTypeRatioSum);
		for (int i = 0; i < 5; i++)
		{
			if (num < aItemTypeRatios[i])
			{
				return (JumpMapItemType)i;
			}
			num -= aItemTypeRatios[i];
		}
		return JumpMapItemType.JumpBoost;
	}
}

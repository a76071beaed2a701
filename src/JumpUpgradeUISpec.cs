/// <summary>
/// Gauge values (percent) shown for each upgrade factor, per upgrade level.
/// </summary>
public class JumpUpgradeUISpec
{
	public int aSpecNo { get; internal set; }

	/// <summary>
	/// Single values, each read from its factor's MaxGauge column.
	/// </summary>
	public int aJumpMaxGauge { get; internal set; }
	public int aSpringMaxGauge { get; internal set; }
	public int aSkillAMaxGauge { get; internal set; }
	public int aSkillBMaxGauge { get; internal set; }
	public int aDelayMaxGauge { get; internal set; }

	/// <summary>
	/// One entry per upgrade stage, read from the factor's Gauge column; lengths can differ per
	/// factor.
	/// </summary>
	public int[] aJumpGauge { get; internal set; }
	public int[] aSpringGauge { get; internal set; }
	public int[] aSkillAGauge { get; internal set; }
	public int[] aSkillBGauge { get; internal set; }
	public int[] aDelayGauge { get; internal set; }

	/// <summary>
	/// Member names double as the column prefixes that JumpUpgradeUISpecTable reads.
	/// </summary>
	public enum FactorType
	{
		Jump,
		Spring,
		SkillA,
		SkillB,
		Delay,
	}

	public enum StatRank
	{
		C,
		CPlus,
		B,
		BPlus,
		A,
		APlus,
		S,
		SPlus,
	}
}

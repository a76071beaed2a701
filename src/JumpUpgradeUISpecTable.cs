/*
 * Loads per-character gauge values keyed by CharNo. Column names are built from FactorType member
 * names plus a suffix, so each factor reads one MaxGauge value and one Gauge list, with _GetInts
 * giving one int per upgrade stage. Renaming a FactorType member changes the column read. FindSpec
 * returns null for an unknown CharNo.
 */
using System.Collections.Generic;

public class JumpUpgradeUISpecTable : CSVTableSingleton<JumpUpgradeUISpecTable>
{
	public static readonly string cCSVTablePath = "UpgradeUICSV";

	private static readonly string cSpecNoColumnName = "CharNo";
	private static readonly string cMaxGaugePostfix = "MaxGauge";
	private static readonly string cGaugePostfix = "Gauge";       // '|' 로 강화 단계 구분

	private Dictionary<int, JumpUpgradeUISpec> mSpecs = new Dictionary<int, JumpUpgradeUISpec>();

	public JumpUpgradeUISpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpUpgradeUISpec FindSpec(int pSpecNo)
	{
		JumpUpgradeUISpec lSpec;
		mSpecs.TryGetValue(pSpecNo, out lSpec);
		return lSpec;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpUpgradeUISpec lSpec = new JumpUpgradeUISpec();
		lSpec.aSpecNo = pCSVRow.GetIntValue(cSpecNoColumnName);

		// Enum plus string concatenates the member name, e.g. FactorType.SkillA + "MaxGauge" reads
		// the column "SkillAMaxGauge".
		lSpec.aJumpMaxGauge = pCSVRow.GetIntValue(JumpUpgradeUISpec.FactorType.Jump + cMaxGaugePostfix);
		lSpec.aSpringMaxGauge = pCSVRow.GetIntValue(JumpUpgradeUISpec.FactorType.Spring + cMaxGaugePostfix);
		lSpec.aSkillAMaxGauge = pCSVRow.GetIntValue(JumpUpgradeUISpec.FactorType.SkillA + cMaxGaugePostfix);
		lSpec.aSkillBMaxGauge = pCSVRow.GetIntValue(JumpUpgradeUISpec.FactorType.SkillB + cMaxGaugePostfix);
		lSpec.aDelayMaxGauge = pCSVRow.GetIntValue(JumpUpgradeUISpec.FactorType.Delay + cMaxGaugePostfix);

		lSpec.aJumpGauge = _GetInts(pCSVRow, JumpUpgradeUISpec.FactorType.Jump + cGaugePostfix);
		lSpec.aSpringGauge = _GetInts(pCSVRow, JumpUpgradeUISpec.FactorType.Spring + cGaugePostfix);
		lSpec.aSkillAGauge = _GetInts(pCSVRow, JumpUpgradeUISpec.FactorType.SkillA + cGaugePostfix);
		lSpec.aSkillBGauge = _GetInts(pCSVRow, JumpUpgradeUISpec.FactorType.SkillB + cGaugePostfix);
		lSpec.aDelayGauge = _GetInts(pCSVRow, JumpUpgradeUISpec.FactorType.Delay + cGaugePostfix);

		mSpecs[lSpec.aSpecNo] = lSpec;
	}

	private static int[] _GetInts(CSVRow pCSVRow, string pColumnName)
	{
		string[] lValues = pCSVRow.GetStringSplitValue(pColumnName);
		int[] lInts = new int[lValues.Length];
		for (int i = 0; i < lValues.Length; i++)
			lInts[i] = int.Parse(lValues[i]);
		return lInts;
	}
}

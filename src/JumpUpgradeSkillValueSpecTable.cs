/*
 * Loads per-skill upgrade values keyed by SkillNo. Each stage value in the row is parsed as an int
 * and passed through GameConfig's GetJumpHeight before storing, so aUpgradeValue holds the
 * converted results in column order. FindSpec returns null for an unknown number.
 */
using System.Collections.Generic;

public class JumpUpgradeSkillValueSpecTable : CSVTableSingleton<JumpUpgradeSkillValueSpecTable>
{
	public static readonly string cCSVTablePath = "UpgradeSkillValueCSV";

	private static readonly string cSpecNoColumnName = "SkillNo";
	private static readonly string cUpgradeValueColumnName = "UpgradeValue"; // 미터, '|' 로 단계 구분

	private Dictionary<int, JumpUpgradeSkillValueSpec> mSpecs = new Dictionary<int, JumpUpgradeSkillValueSpec>();

	public JumpUpgradeSkillValueSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpUpgradeSkillValueSpec FindSpec(int pSpecNo)
	{
		JumpUpgradeSkillValueSpec lSpec;
		mSpecs.TryGetValue(pSpecNo, out lSpec);
		return lSpec;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpUpgradeSkillValueSpec lSpec = new JumpUpgradeSkillValueSpec();
		lSpec.aSpecNo = pCSVRow.GetIntValue(cSpecNoColumnName);

		string[] lValues = pCSVRow.GetStringSplitValue(cUpgradeValueColumnName);
		lSpec.aUpgradeValue = new int[lValues.Length];
		for (int i = 0; i < lValues.Length; i++)
			lSpec.aUpgradeValue[i] = GameConfig.get.GetJumpHeight(int.Parse(lValues[i]));

		mSpecs[lSpec.aSpecNo] = lSpec;
	}
}

/*
 * Loads the gold upgrade-price CSV, reading only the CharNo of each row through _LoadSpec, which
 * the constructor registers before calling Load. FindSpec returns the spec for a CharNo, or null
 * when no row has it.
 */
using System.Collections.Generic;

public class JumpUpgradePriceGoldSpecTable : CSVTableSingleton<JumpUpgradePriceGoldSpecTable>
{
	public static readonly string cCSVTablePath = "UpgradePriceGoldCSV";

	private static readonly string cSpecNoColumnName = "CharNo";

	private Dictionary<int, JumpUpgradePriceGoldSpec> mSpecs = new Dictionary<int, JumpUpgradePriceGoldSpec>();

	public JumpUpgradePriceGoldSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpUpgradePriceGoldSpec FindSpec(int pSpecNo)
	{
		JumpUpgradePriceGoldSpec lSpec;
		mSpecs.TryGetValue(pSpecNo, out lSpec);
		return lSpec;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpUpgradePriceGoldSpec lSpec = new JumpUpgradePriceGoldSpec();
		lSpec.aSpecNo = pCSVRow.GetIntValue(cSpecNoColumnName);
		// A repeated CharNo replaces the earlier row's spec.
		mSpecs[lSpec.aSpecNo] = lSpec;
	}
}

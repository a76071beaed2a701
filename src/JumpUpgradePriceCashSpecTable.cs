/*
 * Loads the cash upgrade-price CSV, reading only the CharNo of each row through _LoadSpec, which
 * the constructor registers before calling Load. FindSpec returns the spec for a CharNo, or null
 * when no row has it.
 */
using System.Collections.Generic;

public class JumpUpgradePriceCashSpecTable : CSVTableSingleton<JumpUpgradePriceCashSpecTable>
{
	public static readonly string cCSVTablePath = "UpgradePriceCashCSV";

	private static readonly string cSpecNoColumnName = "CharNo";

	private Dictionary<int, JumpUpgradePriceCashSpec> mSpecs = new Dictionary<int, JumpUpgradePriceCashSpec>();

	public JumpUpgradePriceCashSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpUpgradePriceCashSpec FindSpec(int pSpecNo)
	{
		JumpUpgradePriceCashSpec lSpec;
		mSpecs.TryGetValue(pSpecNo, out lSpec);
		return lSpec;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpUpgradePriceCashSpec lSpec = new JumpUpgradePriceCashSpec();
		lSpec.aSpecNo = pCSVRow.GetIntValue(cSpecNoColumnName);
		// A repeated CharNo replaces the earlier row's spec.
		mSpecs[lSpec.aSpecNo] = lSpec;
	}
}

/*
 * The constructor reads the whole table and groups the rows by map number, giving each map one
 * dictionary from character number to its enable flag.
 */
using System.Collections.Generic;

/// <summary>
/// One row a map and character: whether that character may play the map.
/// </summary>
public class JumpMapSpecCharLimitTable : CSVTableSingleton<JumpMapSpecCharLimitTable>
{
	public static readonly string cCSVTablePath = "MapCharLimitCSV";

	private static readonly string cMapSpecNoColumnName = "MapNo";
	private static readonly string cCharSpecNoColumnName = "CharNo";
	private static readonly string cEnableColumnName = "Enable";

	private Dictionary<int, JumpMapSpecCharLimit> mSpecs = new Dictionary<int, JumpMapSpecCharLimit>();

	public JumpMapSpecCharLimitTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	/// <summary>
	/// Returns null for a map number that has no rows in the table.
	/// </summary>
	public JumpMapSpecCharLimit GetMapSpecCharLimit(int pSpecNo)
	{
		JumpMapSpecCharLimit lSpec;
		mSpecs.TryGetValue(pSpecNo, out lSpec);
		return lSpec;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		int lMapSpecNo = pCSVRow.GetIntValue(cMapSpecNoColumnName);
		JumpMapSpecCharLimit lSpec;
		// The first row of a map creates its entry; a repeated map and character pair keeps the
		// later row's flag.
		if (!mSpecs.TryGetValue(lMapSpecNo, out lSpec))
		{
			lSpec = new JumpMapSpecCharLimit();
			lSpec.aDictCharacterLimit = new Dictionary<int, bool>();
			mSpecs.Add(lMapSpecNo, lSpec);
		}
		lSpec.aDictCharacterLimit[pCSVRow.GetIntValue(cCharSpecNoColumnName)] = pCSVRow.GetBoolValue(cEnableColumnName);
	}
}

/*
 * Loads the accessory gacha CSV into a dictionary keyed by Index and serves lookups through
 * GetSpec. The delegate is assigned before Load so that each row is handled by _LoadSpec.
 * _LoadSpec reads five numbered Grade_ columns and turns two comma-separated columns into integer
 * arrays. A later row with the same Index replaces an earlier one.
 */
using System.Collections.Generic;

public class JumpAccGachaSpecTable : CSVTableSingleton<JumpAccGachaSpecTable>
{
	public static readonly string cCSVTablePath = "AccessoryGachaCSV";

	private static readonly string cIndex = "Index";

	private static readonly string cCostType = "CostType";

	private static readonly string cCostValue = "CostValue";

	private static readonly string cGachaCount = "GachaCount";

	private static readonly string cGrade = "Grade_";

	private static readonly string cMin_Grade = "Min_Grade";

	private static readonly string cTarget_Parts = "Target_Parts";

	private static readonly string cTarget_Character = "Target_Character";

	private static readonly string cTarget_Grade = "Target_Grade";

	private Dictionary<int, JumpAccGachaSpec> mGachaSpecs = new Dictionary<int, JumpAccGachaSpec>();

	public JumpAccGachaSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpAccGachaSpec GetSpec(int pIndex)
	{
		// Returns null rather than throwing for an unknown index, so callers must check the
		// result.
		if (mGachaSpecs.ContainsKey(pIndex))
		{
			return mGachaSpecs[pIndex];
		}
		return null;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpAccGachaSpec jumpAccGachaSpec = new JumpAccGachaSpec();
		jumpAccGachaSpec.aIndex = pCSVRow.GetIntValue(cIndex);
		jumpAccGachaSpec.aCostType = (GiftItem.GIFT_TYPE)pCSVRow.GetIntValue(cCostType);
		jumpAccGachaSpec.aCostValue = pCSVRow.GetIntValue(cCostValue);
		jumpAccGachaSpec.aGachaCount = pCSVRow.GetIntValue(cGachaCount);
		jumpAccGachaSpec.aGachaProb = new int[5];
		for (int i = 0; i < 5; i++)
		{
			// Builds column names by concatenation, "Grade_" + 0 through "Grade_" + 4, giving five
			// names that line up with the five JumpAccSpec.Grade values.
			string pColumn = cGrade + i;
			jumpAccGachaSpec.aGachaProb[i] = pCSVRow.GetIntValue(pColumn);
		}
		jumpAccGachaSpec.aMinGrade = pCSVRow.GetIntValue(cMin_Grade);
		jumpAccGachaSpec.aTargetParts = (JumpAccSpec.Parts)pCSVRow.GetIntValue(cTarget_Parts);
		// Split(',') on "1,3" gives two pieces. An empty cell splits into a single empty string,
		// and int.Parse then throws a FormatException, so the cell must hold at least one number.
		string[] array = pCSVRow.GetStringValue(cTarget_Character).Split(',');
		jumpAccGachaSpec.aTargetCharacter = new int[array.Length];
		for (int j = 0; j < jumpAccGachaSpec.aTargetCharacter.Length; j++)
		{
			jumpAccGachaSpec.aTargetCharacter[j] = int.Parse(array[j]);
		}
		array = pCSVRow.GetStringValue(cTarget_Grade).Split(',');
		jumpAccGachaSpec.aTargetGrade = new JumpAccSpec.Grade[array.Length];
		for (int k = 0; k < jumpAccGachaSpec.aTargetGrade.Length; k++)
		{
			jumpAccGachaSpec.aTargetGrade[k] = (JumpAccSpec.Grade)int.Parse(array[k]);
		}
		// The indexer assignment overwrites any earlier spec with the same Index.
		mGachaSpecs[jumpAccGachaSpec.aIndex] = jumpAccGachaSpec;
	}
}

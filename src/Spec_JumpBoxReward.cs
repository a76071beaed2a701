/*
 * Describes treasure box rewards and loads two CSV tables about them. JumpBoxRewardSpecTable maps
 * each box id to its prefab, cooldown, time reduction and the non-zero reward ids from its reward
 * columns. JumpBoxRewardPatternSpecTable turns three columns into three lists, one per box line,
 * where each list position matches a CSV row. GetLineRewardID reads a line's list at a given
 * position.
 */
using System;
using System.Collections.Generic;

public class JumpBoxRewardSpec
{
	public int aId;
	public int aBoxPrefabId;
	public int aCooltimeSec;
	public int aReduceTimeSec;
	public List<int> aRewardList;

	public string GetBoxNameString()
	{
		// Ids 0 and 101 share the first title; ids 102 to 104 each have their own title key. Any
		// other id returns an empty string.
		if (aId == 0 || aId == 101)
			return LocalizingTable.get.GetLocalizingText("Popup_TreasureBoxDetail_Title_1");
		else if (aId == 102)
			return LocalizingTable.get.GetLocalizingText("Popup_TreasureBoxDetail_Title_2");
		else if (aId == 103)
			return LocalizingTable.get.GetLocalizingText("Popup_TreasureBoxDetail_Title_3");
		else if (aId == 104)
			return LocalizingTable.get.GetLocalizingText("Popup_TreasureBoxDetail_Title_4");
		else 
			return String.Empty;
	}
}

public class JumpBoxRewardPatternSpecTable : CSVTableSingleton<JumpBoxRewardPatternSpecTable>
{
	static public readonly string cCSVTablePath = "BoxRewardPatternCSV";

	static public readonly string cBoxLine0ColumnName = "BoxLine_0";
	static public readonly string cBoxLine1ColumnName = "BoxLine_1";
	static public readonly string cBoxLine2ColumnName = "BoxLine_2";

	private Dictionary<int, List<int>> mSpec = new Dictionary<int, List<int>>();

	public JumpBoxRewardPatternSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public List<int> GetSpec(int pLineId)
	{
		if (mSpec.ContainsKey(pLineId))
			return mSpec[pLineId];

		return null;
	}

	public int GetLineRewardID(int pLineId, int pBoxID)
	{
		List<int> lPatternList = GetSpec(pLineId);
		// pBoxID is a list position, meaning the row order of the pattern CSV, and it must be
		// below the row count or the List indexer throws.
		if (lPatternList != null)
			return lPatternList[pBoxID];
		
		Logger.LogError("GetLineRewardID PatternList NULL!");
		// A line id other than 0, 1 or 2 logs an error and returns 0.
		return 0;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		// The three lists are created only when row 0 arrives. The rows after it append to those
		// lists, so row n ends up at position n in each line.
		if (pRowIdx == 0)
		{
			mSpec.Add(0, new List<int>());
			mSpec.Add(1, new List<int>());
			mSpec.Add(2, new List<int>());
		}

		mSpec[0].Add(pCSVRow.GetIntValue(cBoxLine0ColumnName));
		mSpec[1].Add(pCSVRow.GetIntValue(cBoxLine1ColumnName));
		mSpec[2].Add(pCSVRow.GetIntValue(cBoxLine2ColumnName));
	}
}

public class JumpBoxRewardSpecTable : CSVTableSingleton<JumpBoxRewardSpecTable>
{
	static public readonly string cCSVTablePath = "BoxRewardCSV";

	static public readonly string cBoxIdColumnName = "Box_Id";
	static public readonly string cBoxPrefabIdColumnName = "Box_Prefab_ID";
	static public readonly string cBoxCooltimeSecColumnName = "Cooltime";
	static public readonly string cBoxReduceTimeSecColumnName = "ReduceTime";
	static public readonly string cRewardPrefixColumn = "Reward_";

	private Dictionary<int, JumpBoxRewardSpec> mSpec = new Dictionary<int, JumpBoxRewardSpec>();

	public JumpBoxRewardSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpBoxRewardSpec GetSpec(int pBoxId)
	{
		if (mSpec.ContainsKey(pBoxId))
			return mSpec[pBoxId];

		return null;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpBoxRewardSpec lSpec = new JumpBoxRewardSpec();
		lSpec.aId = pCSVRow.GetIntValue(cBoxIdColumnName);
		lSpec.aBoxPrefabId = pCSVRow.GetIntValue(cBoxPrefabIdColumnName);
		lSpec.aCooltimeSec = pCSVRow.GetIntValue(cBoxCooltimeSecColumnName);
		lSpec.aReduceTimeSec = pCSVRow.GetIntValue(cBoxReduceTimeSecColumnName);
		lSpec.aRewardList = new List<int>();
		// Reads the columns Reward_0 through Reward_9 and skips zeros, so the list is packed. For
		// example, Reward_0=5, Reward_1=0 and Reward_2=7 give [5,7].
		for (int i = 0; i < 10; ++i)
		{
			string lColumnName = cRewardPrefixColumn + i.ToString();
			int lReward = pCSVRow.GetIntValue(lColumnName);
			if(lReward != 0)
				lSpec.aRewardList.Add(lReward);
		}

		// A repeated Box_Id replaces the earlier row's spec.
		mSpec[lSpec.aId] = lSpec;
	}
}

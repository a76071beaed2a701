/*
 * Builds three indexes over the quest CSV in one pass: quests by id, quests by category in row
 * order, and the main quest of each map. The constructor registers _LoadSpec and then calls Load,
 * so each row goes through _LoadSpec and lands in the id map, its category list and, when it names
 * a map, the map index. GetSpec and GetMainQuestByMap return null for an unknown key,
 * GetQuestCategory returns an empty list instead, and the localization keys are formatted from the
 * id alone without checking that the quest exists.
 */
using System;
using System.Collections.Generic;

public class JumpQuestSpecTable : CSVTableSingleton<JumpQuestSpecTable>
{
	public static readonly string cCSVTablePath = "QuestCSV";

	private static readonly string cIdColumnName = "ID";
	private static readonly string cCategoryColumnName = "Category";
	private static readonly string cGroupColumnName = "Group";
	private static readonly string cTypeColumnName = "Type";
	private static readonly string cMapColumnName = "Map";                    // 맵 메인 퀘스트의 맵 SpecNo, 0 이면 없음
	private static readonly string cConditionCountColumnName = "ConditionCount";
	private static readonly string cConditionMinsColumnName = "ConditionMin";  // '|' 로 구분
	private static readonly string cRewardTypeColumnName = "RewardType";
	private static readonly string cRewardValueColumnName = "RewardValue";

	private static readonly string cNameKeyFormat = "QUEST_NAME_{0}";
	private static readonly string cDescKeyFormat = "QUEST_DESC_{0}";

	private Dictionary<int, JumpQuestSpec> mSpecs = new Dictionary<int, JumpQuestSpec>();
	private Dictionary<int, JumpQuestSpec> mMainQuestByMap = new Dictionary<int, JumpQuestSpec>();
	private Dictionary<JumpQuestSpec.QuestCategory, List<JumpQuestSpec>> mCategories = new Dictionary<JumpQuestSpec.QuestCategory, List<JumpQuestSpec>>();

	public JumpQuestSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpQuestSpec GetSpec(int pId)
	{
		JumpQuestSpec lSpec;
		mSpecs.TryGetValue(pId, out lSpec);
		return lSpec;
	}

	public JumpQuestSpec GetMainQuestByMap(int pMapId)
	{
		JumpQuestSpec lSpec;
		mMainQuestByMap.TryGetValue(pMapId, out lSpec);
		return lSpec;
	}

	/// <summary>
	/// The quests of a category in table order.
	/// </summary>
	public List<JumpQuestSpec> GetQuestCategory(JumpQuestSpec.QuestCategory pCategory)
	{
		List<JumpQuestSpec> lList;
		if (!mCategories.TryGetValue(pCategory, out lList))
			lList = new List<JumpQuestSpec>();
		return lList;
	}

	public string GetNameLocalizingKey(int pId)
	{
		// E.g. id 1203 gives "QUEST_NAME_1203".
		return string.Format(cNameKeyFormat, pId);
	}

	public string GetDescLocalizingKey(int pId)
	{
		return string.Format(cDescKeyFormat, pId);
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpQuestSpec lSpec = new JumpQuestSpec();
		lSpec.aId = pCSVRow.GetIntValue(cIdColumnName);
		lSpec.aGroup = pCSVRow.GetIntValue(cGroupColumnName);
		// The Type text must be an exact QuestType member name, or Enum.Parse throws.
		lSpec.aType = (JumpQuestSpec.QuestType)Enum.Parse(typeof(JumpQuestSpec.QuestType), pCSVRow.GetStringValue(cTypeColumnName));
		lSpec.aConditionCount = pCSVRow.GetIntValue(cConditionCountColumnName);

		string[] lMins = pCSVRow.GetStringSplitValue(cConditionMinsColumnName);
		lSpec.aConditionMins = new int[lMins.Length];
		for (int i = 0; i < lMins.Length; i++)
			lSpec.aConditionMins[i] = int.Parse(lMins[i]);

		lSpec.aRewardType = (GiftItem.GIFT_TYPE)Enum.Parse(typeof(GiftItem.GIFT_TYPE), pCSVRow.GetStringValue(cRewardTypeColumnName));
		lSpec.aRewardValue = pCSVRow.GetIntValue(cRewardValueColumnName);

		// A repeated ID replaces the earlier spec here, but both rows still stay in their category
		// list.
		mSpecs[lSpec.aId] = lSpec;

		JumpQuestSpec.QuestCategory lCategory = (JumpQuestSpec.QuestCategory)Enum.Parse(typeof(JumpQuestSpec.QuestCategory), pCSVRow.GetStringValue(cCategoryColumnName));
		// The list is created on first use, so each category keeps its rows in table order.
		if (!mCategories.ContainsKey(lCategory))
			mCategories.Add(lCategory, new List<JumpQuestSpec>());
		mCategories[lCategory].Add(lSpec);

		int lMap = pCSVRow.GetIntValue(cMapColumnName);
		// Only a positive Map value links the quest; 0 or a negative value leaves it out, and a
		// later row for the same map replaces the earlier one.
		if (lMap > 0)
			mMainQuestByMap[lMap] = lSpec;
	}
}

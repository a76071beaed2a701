/// <summary>
/// Holds one quest row as JumpQuestSpecTable parses it; the nested QuestType and QuestCategory
/// names are what the table's Type and Category text must match exactly, while the reward type
/// comes from GiftItem.GIFT_TYPE.
/// </summary>
public class JumpQuestSpec
{
	public int aId { get; internal set; }
	public int aGroup { get; internal set; }
	public QuestType aType { get; internal set; }
	public int aConditionCount { get; internal set; }
	public int[] aConditionMins { get; internal set; }
	public GiftItem.GIFT_TYPE aRewardType { get; internal set; }
	public int aRewardValue { get; internal set; }

	/// <summary>
	/// Numbered as the server sends quest_category.
	/// </summary>
	public enum QuestCategory
	{
		Daily,
		Achievement,
	}

	public enum QuestType
	{
		Win,
		WinningStreak,
		AccumHeight,
		AccumAchieveHeight,
		AccumReward,
		UpdateCharacter,
		Quest_Complete,
	}

	public enum QuestRewardType
	{
		GOLD,
	}
}

/// <summary>
/// Reward currency shown in a popup: gold, diamond or cash, numbered from zero.
/// </summary>
public enum UIPopupRewardImageList
{
	GOLD = 0,
	DIAMOND,
	CASH,
}

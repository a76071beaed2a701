public class GiftItem
{
	/// <summary>
	/// Reward and price kinds as the tables and the server number them; the values also index the
	/// icon arrays (PayPopup, QuestMainDailyItem).
	/// </summary>
	public enum GIFT_TYPE
	{
		GOLD = 0,
		DIAMOND = 1,
		Cash = 2,
		ACCESSARY = 3,
	}
}

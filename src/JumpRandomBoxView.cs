/// <summary>
/// What the shop shows of a random box, read from JumpRandomBoxSpecTable.
/// </summary>
public class JumpRandomBoxView
{
	private static JumpRandomBoxView sInstance;

	public static JumpRandomBoxView get
	{
		get
		{
			if (sInstance == null)
				sInstance = new JumpRandomBoxView();
			return sInstance;
		}
	}

	public JumpRandomBoxSpecInfo GetInfo(int pShopItemIndex, int pBuyCount)
	{
		return JumpRandomBoxSpecTable.get.GetInfo(pShopItemIndex, pBuyCount);
	}
}

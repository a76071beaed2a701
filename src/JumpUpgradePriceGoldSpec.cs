/// <summary>
/// Upgrade prices in gold of one character; the price columns of its table are read by the server.
/// </summary>
public class JumpUpgradePriceGoldSpec
{
	public int aSpecNo { get; internal set; }
}

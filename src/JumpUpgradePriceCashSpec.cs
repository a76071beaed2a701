/// <summary>
/// Upgrade prices in cash of one character; the price columns of its table are read by the server.
/// </summary>
public class JumpUpgradePriceCashSpec
{
	public int aSpecNo { get; internal set; }
}

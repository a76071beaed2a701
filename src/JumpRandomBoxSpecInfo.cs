/// <summary>
/// Reward texts of a random box for one purchase, e.g. "1,000 ~ 5,000".
/// </summary>
public class JumpRandomBoxSpecInfo
{
	public string aRewardGoldString { get; internal set; }
	public string aRewardDiamondString { get; internal set; }
}

/// <summary>
/// Holds the values of one emoticon table row, which JumpMatchingEmoticonTable stores under the
/// row's InvokeType.
/// </summary>
public class JumpMatchingEmoticonSpec
{
	public int aInvokePercent { get; internal set; }
	public int aMinTime { get; internal set; }
	public int aMaxTime { get; internal set; }
	public int[] aEmoticonPercent { get; internal set; }

	public enum InvokeType
	{
		PlayStart,
		UserGameOver,
		BotGameOver,
	}
}

/// <summary>
/// Two input kinds: Touch has value 0 and Charge value 1.
/// </summary>
public enum GameInputType
{
	Touch,
	Charge,
}

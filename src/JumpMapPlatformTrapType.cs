/// <summary>
/// Five platform trap kinds, from None as 0 to Pit as 4.
/// </summary>
public enum JumpMapPlatformTrapType
{
	None,
	Block,
	Hole,
	Spring,
	Pit,
}

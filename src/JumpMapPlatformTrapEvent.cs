/// <summary>
/// Indexes JumpBalancePlatformSpec's horizontal-move flags, so the order is fixed.
/// </summary>
public enum JumpMapPlatformTrapEvent
{
	None,
	Reaction,
	Fall,
	SuperJump,
}

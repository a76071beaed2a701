/// <summary>
/// Values 0 to TrapSpring follow the balance table's ratio columns; Ground is the last static type
/// and TrapSuperSpring closes the range the per-type arrays are sized to.
/// </summary>
public enum JumpMapPlatformType
{
	Normal,
	Spring,
	Mud,
	ConveyerLeft,
	ConveyerRight,
	TrapBlock,
	TrapHole,
	TrapSpring,
	Ground,
	TrapSuperSpring,
}

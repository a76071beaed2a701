/// <summary>
/// Movement kinds a skill can use; JumpSkillSpec keeps one per skill as aMovementType.
/// </summary>
public enum JumpSkillMovementType
{
	Accelerated,
	AcceleratedLanding,
	Constant,
	ConstantLanding,
}

/// <summary>
/// JumpSkillSpec indexes its handler array by these values, so members must stay numbered from zero
/// without gaps.
/// </summary>
public enum JumpSkillEffectFunction
{
	None,
	SkillJump,
	JumpSpeedAdd,
}

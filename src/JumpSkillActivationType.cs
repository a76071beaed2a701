/// <summary>
/// Kinds of skill activation; JumpSkillSpec keeps one per skill as aActivationType.
/// </summary>
public enum JumpSkillActivationType
{
	Passive,
	Combo,
	SuperSpring,
	Barrier,
}

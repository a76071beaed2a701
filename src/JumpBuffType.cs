/// <summary>
/// Five jump buff kinds, numbered 0 for Spring to 4 for JumpBoost.
/// </summary>
public enum JumpBuffType
{
	Spring,
	Slow,
	ComboBoost,
	Barrier,
	JumpBoost,
}

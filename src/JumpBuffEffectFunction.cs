/// <summary>
/// Indexes JumpBuff's static delegate tables, which hold cEffectFunctionCount entries.
/// </summary>
public enum JumpBuffEffectFunction
{
	None,
	Spring,
	SpeedScale,
	ComboAdd,
	Balloon,
}

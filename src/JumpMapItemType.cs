/// <summary>
/// Follows the balance item table's ratio columns and GameConfig's item prefab order.
/// </summary>
public enum JumpMapItemType
{
	Spring,
	Slow,
	ComboUp,
	ComboBoost,
	Barrier,
	JumpBoost,
}

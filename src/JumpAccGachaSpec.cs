/// <summary>
/// Holds one accessory gacha definition: cost type and amount, draw count, five per-grade values, a
/// minimum grade, and the part, characters and grades it targets.
/// </summary>
public class JumpAccGachaSpec
{
	public int aIndex { get; internal set; }

	public GiftItem.GIFT_TYPE aCostType { get; internal set; }

	public int aCostValue { get; internal set; }

	public int aGachaCount { get; internal set; }

	public int[] aGachaProb { get; internal set; }

	public int aMinGrade { get; internal set; }

	public JumpAccSpec.Parts aTargetParts { get; internal set; }

	public int[] aTargetCharacter { get; internal set; }

	public JumpAccSpec.Grade[] aTargetGrade { get; internal set; }
}

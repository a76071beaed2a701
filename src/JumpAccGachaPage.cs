/// <summary>
/// Holds one accessory gacha page: an on/off flag, title and description keys, a banner, a discount
/// and a two-slot array of sub buttons, each with a gacha index and a tooltip flag.
/// </summary>
public class JumpAccGachaPage
{
	public class SubButton
	{
		public int aGachaIndex { get; internal set; }

		public bool aTooltip { get; internal set; }
	}

	public int aIndex { get; internal set; }

	public bool aIsOn { get; internal set; }

	public string aTitleKey { get; internal set; }

	public string aDescKey { get; internal set; }

	public string aBanner { get; internal set; }

	public int aDiscount { get; internal set; }

	public SubButton[] aButtons { get; internal set; }

	public JumpAccGachaPage()
	{
		aButtons = new SubButton[2];
	}
}

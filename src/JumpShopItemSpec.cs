/// <summary>
/// Holds one shop row, stored by JumpShopItemSpecTable under its item type and index pair; the pay
/// type is a GiftItem.GIFT_TYPE name.
/// </summary>
public class JumpShopItemSpec
{
	public int aItemType { get; internal set; }
	public int aItemIdx { get; internal set; }
	public GiftItem.GIFT_TYPE aPayType { get; internal set; }
	public int aItem1Kind { get; internal set; }   // 0 : 골드, 1 : 다이아
	public string aItemDesc { get; internal set; }
	public string aItemIconCode { get; internal set; }
}

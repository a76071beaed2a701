/*
 * Indexes the shop CSV by the pair of item type and item index, packed into one long key by
 * _GetKey. Loading and GetSpec both go through _GetKey, so they always agree on the packing. A
 * missing pair is logged as an error and yields null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Shop items keyed by item type and index, as GameShopData looks them up for the server's list.
/// </summary>
public class JumpShopItemSpecTable : CSVTableSingleton<JumpShopItemSpecTable>
{
	public static readonly string cCSVTablePath = "ShopItemCSV";

	private static readonly string cItemTypeColumnName = "ItemType";
	private static readonly string cItemIdxColumnName = "ItemIndex";
	private static readonly string cPayTypeColumnName = "PayType";
	private static readonly string cItem1KindColumnName = "Item1Kind";
	private static readonly string cItemDescColumnName = "ItemDesc";
	private static readonly string cItemIconCodeColumnName = "IconCode";

	private Dictionary<long, JumpShopItemSpec> mSpecs = new Dictionary<long, JumpShopItemSpec>();

	public JumpShopItemSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpShopItemSpec GetSpec(int pType, int pIdx)
	{
		JumpShopItemSpec lSpec;
		if (!mSpecs.TryGetValue(_GetKey(pType, pIdx), out lSpec))
			Logger.LogError(string.Format("JumpShopItemSpecTable can't find type:{0} index:{1}", pType, pIdx));
		return lSpec;
	}

	private static long _GetKey(int pType, int pIdx)
	{
		// Type fills the high 32 bits and the index the low 32; the uint cast stops a negative
		// index from sign-extending over the type bits. E.g. type 2, index 5 gives 2 × 2^32 + 5 =
		// 8589934597.
		return ((long)pType << 32) | (uint)pIdx;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpShopItemSpec lSpec = new JumpShopItemSpec();
		lSpec.aItemType = pCSVRow.GetIntValue(cItemTypeColumnName);
		lSpec.aItemIdx = pCSVRow.GetIntValue(cItemIdxColumnName);
		lSpec.aPayType = (GiftItem.GIFT_TYPE)Enum.Parse(typeof(GiftItem.GIFT_TYPE), pCSVRow.GetStringValue(cPayTypeColumnName));
		lSpec.aItem1Kind = pCSVRow.GetIntValue(cItem1KindColumnName);
		lSpec.aItemDesc = pCSVRow.GetStringValue(cItemDescColumnName);
		lSpec.aItemIconCode = pCSVRow.GetStringValue(cItemIconCodeColumnName);

		mSpecs[_GetKey(lSpec.aItemType, lSpec.aItemIdx)] = lSpec;
	}
}

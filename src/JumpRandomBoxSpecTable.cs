/*
 * Builds the shop's random-box reward texts from a CSV table. _LoadSpec turns each row into gold
 * and diamond range strings and groups them by shop item index, keeping file order. GetInfo picks
 * the row that applies to a purchase count.
 */
using System.Collections.Generic;

/// <summary>
/// Random box rewards by shop item index; a row applies from its BuyCount on, so the rewards can
/// change with the number of boxes bought.
/// </summary>
public class JumpRandomBoxSpecTable : CSVTableSingleton<JumpRandomBoxSpecTable>
{
	public static readonly string cCSVTablePath = "RandomBoxCSV";

	private static readonly string cShopItemIndexColumnName = "ShopItemIndex";
	private static readonly string cBuyCountColumnName = "BuyCount";
	private static readonly string cGoldMinColumnName = "GoldMin";
	private static readonly string cGoldMaxColumnName = "GoldMax";
	private static readonly string cDiamondMinColumnName = "DiamondMin";
	private static readonly string cDiamondMaxColumnName = "DiamondMax";

	private Dictionary<int, List<KeyValuePair<int, JumpRandomBoxSpecInfo>>> mSpecs = new Dictionary<int, List<KeyValuePair<int, JumpRandomBoxSpecInfo>>>();

	public JumpRandomBoxSpecTable()
	{
		// Assigned before Load, so the rows Load reads can reach _LoadSpec.
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	/// <summary>
	/// The last row of the item whose BuyCount is not above pBuyCount; null for an unknown item.
	/// </summary>
	internal JumpRandomBoxSpecInfo GetInfo(int pShopItemIndex, int pBuyCount)
	{
		List<KeyValuePair<int, JumpRandomBoxSpecInfo>> lRows;
		if (!mSpecs.TryGetValue(pShopItemIndex, out lRows))
		{
			Logger.LogError("JumpRandomBoxSpecTable can't find shop item index:" + pShopItemIndex);
			return null;
		}

		// The first row is the fallback, even when its BuyCount is above pBuyCount. Example:
		// BuyCounts 0, 5, 10 and pBuyCount 7. Row 5 replaces row 0, and row 10 stops the loop, so
		// the row for 5 is returned. The loop stops at the first larger key, so an item's rows
		// only work in ascending BuyCount order.
		JumpRandomBoxSpecInfo lInfo = lRows[0].Value;
		for (int i = 1; i < lRows.Count && lRows[i].Key <= pBuyCount; i++)
			lInfo = lRows[i].Value;
		return lInfo;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		int lShopItemIndex = pCSVRow.GetIntValue(cShopItemIndexColumnName);
		JumpRandomBoxSpecInfo lInfo = new JumpRandomBoxSpecInfo();
		lInfo.aRewardGoldString = _GetRangeString(pCSVRow.GetIntValue(cGoldMinColumnName), pCSVRow.GetIntValue(cGoldMaxColumnName));
		lInfo.aRewardDiamondString = _GetRangeString(pCSVRow.GetIntValue(cDiamondMinColumnName), pCSVRow.GetIntValue(cDiamondMaxColumnName));

		// Each index's list keeps the rows in the order the file gives them, which GetInfo's scan
		// depends on.
		if (!mSpecs.ContainsKey(lShopItemIndex))
			mSpecs.Add(lShopItemIndex, new List<KeyValuePair<int, JumpRandomBoxSpecInfo>>());
		mSpecs[lShopItemIndex].Add(new KeyValuePair<int, JumpRandomBoxSpecInfo>(pCSVRow.GetIntValue(cBuyCountColumnName), lInfo));
	}

	private static string _GetRangeString(int pMin, int pMax)
	{
		// Equal bounds give a single number, e.g. "500" rather than "500 ~ 500".
		if (pMin == pMax)
			return StringBuilderUtil.@get.GetNumberComma(pMin);
		return StringBuilderUtil.@get.GetNumberComma(pMin) + " ~ " + StringBuilderUtil.@get.GetNumberComma(pMax);
	}
}

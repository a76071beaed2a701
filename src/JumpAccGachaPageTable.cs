/*
 * Loads the accessory gacha page CSV into a list of JumpAccGachaPage objects, with rows added in
 * the order _LoadSpec receives them. The constructor creates the list and assigns the row delegate
 * before calling Load, so both are in place when loading runs.
 */
using System.Collections.Generic;

public class JumpAccGachaPageTable : CSVTableSingleton<JumpAccGachaPageTable>
{
	public static readonly string cCSVTablePath = "AccessoryGachaPageCSV";

	private static readonly string cIndex = "Index";

	private static readonly string cTitle = "Title";

	private static readonly string cDesc = "Desc";

	private static readonly string cImage = "Image";

	private static readonly string cButton1 = "Button1";

	private static readonly string cButton2 = "Button2";

	private static readonly string cTooltip1 = "Tooltip1";

	private static readonly string cTooltip2 = "Tooltip2";

	private static readonly string cOnOff = "OnOff";

	private static readonly string cDiscount = "Discount";

	public List<JumpAccGachaPage> aAccGachaPageList { get; private set; }

	public JumpAccGachaPageTable()
	{
		// Must exist before Load, because _LoadSpec appends to it.
		aAccGachaPageList = new List<JumpAccGachaPage>();
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpAccGachaPage jumpAccGachaPage = new JumpAccGachaPage();
		jumpAccGachaPage.aIndex = pCSVRow.GetIntValue(cIndex);
		// Only a cell value of exactly 1 turns the page on; 0, 2 or any other number leaves it
		// off.
		jumpAccGachaPage.aIsOn = pCSVRow.GetIntValue(cOnOff) == 1;
		jumpAccGachaPage.aTitleKey = pCSVRow.GetStringValue(cTitle);
		jumpAccGachaPage.aDescKey = pCSVRow.GetStringValue(cDesc);
		jumpAccGachaPage.aBanner = pCSVRow.GetStringValue(cImage);
		jumpAccGachaPage.aDiscount = pCSVRow.GetIntValue(cDiscount);
		// Both button slots get new objects here, so after loading neither slot is null.
		jumpAccGachaPage.aButtons[0] = new JumpAccGachaPage.SubButton();
		jumpAccGachaPage.aButtons[0].aGachaIndex = pCSVRow.GetIntValue(cButton1);
		jumpAccGachaPage.aButtons[0].aTooltip = pCSVRow.GetIntValue(cTooltip1) == 1;
		jumpAccGachaPage.aButtons[1] = new JumpAccGachaPage.SubButton();
		jumpAccGachaPage.aButtons[1].aGachaIndex = pCSVRow.GetIntValue(cButton2);
		jumpAccGachaPage.aButtons[1].aTooltip = pCSVRow.GetIntValue(cTooltip2) == 1;
		// Pages are appended rather than keyed by Index, so rows with the same Index stay as
		// separate entries.
		aAccGachaPageList.Add(jumpAccGachaPage);
	}
}

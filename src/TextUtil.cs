public class TextUtil
{
	/// <summary>
	/// A table cell holding only this character is empty.
	/// </summary>
	public const char cEmptyExcelStringChar = '-';

	public static string[] LoadLines(string pText)
	{
		return pText.Split(new string[] { "\r\n", "\n", "\r" }, System.StringSplitOptions.None);
	}

	public static string ValidateExcelString(string pValue)
	{
		return (pValue.Length == 1 && pValue[0] == cEmptyExcelStringChar) ? string.Empty : pValue;
	}
}

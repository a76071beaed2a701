/*
 * Builds a table from the CountryCSV rows that maps each country code to its spec, which FindSpec
 * returns. _LoadSpec keys each row by its code, so a repeated code keeps its last row.
 */
using System.Collections.Generic;

public class CountrySpecTable : CSVTableSingleton<CountrySpecTable>
{
	public static readonly string cCSVTablePath = "CountryCSV";

	private static readonly string cCountryCodeColumnName = "CountryCode";
	private static readonly string cIngameCodeColumnName = "IngameCode";

	private Dictionary<string, CountrySpec> mSpecs = new Dictionary<string, CountrySpec>();

	public CountrySpecTable()
	{
		// The row reader is set before Load is called.
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	/// <summary>
	/// pCountryCode is the two-letter code, e.g. "KR"; null when it is not in the table.
	/// </summary>
	public CountrySpec FindSpec(string pCountryCode)
	{
		CountrySpec lSpec;
		mSpecs.TryGetValue(pCountryCode, out lSpec);
		return lSpec;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		CountrySpec lSpec = new CountrySpec();
		lSpec.aCountryCode = pCSVRow.GetStringValue(cCountryCodeColumnName);
		lSpec.aIngameCode = pCSVRow.GetIntValue(cIngameCodeColumnName);
		mSpecs[lSpec.aCountryCode] = lSpec;
	}
}

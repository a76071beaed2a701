/*
 * Reads the emoticon CSV into a map from InvokeType to spec. The constructor sets _LoadSpec as the
 * row reader before calling Load, so each row passes through _LoadSpec and is stored under its
 * InvokeType column. GetSpec reads that map and returns null for a type that has no row.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// When a bot shows an emoticon: one row per InvokeType.
/// </summary>
public class JumpMatchingEmoticonTable : CSVTableSingleton<JumpMatchingEmoticonTable>
{
	public static readonly string cCSVTablePath = "MatchingEmoticonCSV";

	private static readonly string cInvokeTypeColumnName = "InvokeType";
	private static readonly string cInvokePercentColumnName = "InvokePercent";
	private static readonly string cMinTimeColumnName = "MinTime";
	private static readonly string cMaxTimeColumnName = "MaxTime";
	private static readonly string cEmoticonPercentColumnName = "EmoticonPercent"; // 이모티콘 순서대로 '|' 로 구분

	private Dictionary<JumpMatchingEmoticonSpec.InvokeType, JumpMatchingEmoticonSpec> mSpecs = new Dictionary<JumpMatchingEmoticonSpec.InvokeType, JumpMatchingEmoticonSpec>();

	public JumpMatchingEmoticonTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpMatchingEmoticonSpec GetSpec(JumpMatchingEmoticonSpec.InvokeType pType)
	{
		JumpMatchingEmoticonSpec lSpec;
		mSpecs.TryGetValue(pType, out lSpec);
		return lSpec;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpMatchingEmoticonSpec lSpec = new JumpMatchingEmoticonSpec();
		lSpec.aInvokePercent = pCSVRow.GetIntValue(cInvokePercentColumnName);
		lSpec.aMinTime = pCSVRow.GetIntValue(cMinTimeColumnName);
		lSpec.aMaxTime = pCSVRow.GetIntValue(cMaxTimeColumnName);

		// aEmoticonPercent keeps the order of the pieces GetStringSplitValue returns, one int
		// each; a non-numeric piece makes int.Parse throw.
		string[] lPercents = pCSVRow.GetStringSplitValue(cEmoticonPercentColumnName);
		lSpec.aEmoticonPercent = new int[lPercents.Length];
		for (int i = 0; i < lPercents.Length; i++)
			lSpec.aEmoticonPercent[i] = int.Parse(lPercents[i]);

		// Enum.Parse needs the exact member name, e.g. "UserGameOver", and throws on unknown text;
		// a second row with the same type replaces the first.
		mSpecs[(JumpMatchingEmoticonSpec.InvokeType)Enum.Parse(typeof(JumpMatchingEmoticonSpec.InvokeType), pCSVRow.GetStringValue(cInvokeTypeColumnName))] = lSpec;
	}
}

/*
 * Checks the CSV reader and the shipped tables: CSVObject parsing of quotes, header and grid, and
 * CSVTable's typed reads with their defaults. It also checks the shape and cross references of
 * every file under Tables0, and that each literal localizing key in the game's source has a row.
 * _Load reads a table by file name with the header as row 0, and the source scan relies on _Here
 * resolving to this file's own path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TableTests
{
	static readonly string sTableDir = Path.Combine(AppContext.BaseDirectory, "Resources", "Tables0");

	static CSVObject _Load(string pName)
	{
		CSVObject lCSVObject = new CSVObject();
		lCSVObject.LoadCSV(File.ReadAllText(Path.Combine(sTableDir, pName + ".csv")), 0);
		return lCSVObject;
	}

	[Fact]
	public void CSVObjectReadsQuotedCellsHeaderAndGrid()
	{
		CSVObject lCSV = new CSVObject();
		// Quoted cells keep commas, doubled quotes and newlines, and lines end on either \r\n or
		// \n. The trailing blank line adds no row, so RowNum is 2 while the grid holds the header
		// plus two rows.
		lCSV.LoadCSV("Key,Value,List\r\nA1,\"1,2\",\"say \"\"hi\"\"\"\nB2,\"two\nlines\",x|y|z\n\n");
		Assert.Equal(2, lCSV.RowNum);
		Assert.Equal(3, lCSV.DataSet.GetLength(1));
		Assert.Equal("A1", lCSV.DataSet[0, 1]);
		Assert.Equal("1,2", lCSV.GetRow(0).GetStringValue("Value"));
		Assert.Equal("say \"hi\"", lCSV.GetRow(0).GetStringValue("List"));
		Assert.Equal("two\nlines", lCSV.GetRow(1).GetStringValue("Value"));
		Assert.Equal(new[] { "x", "y", "z" }, lCSV.GetRow(1).GetStringSplitValue("List"));

		lCSV.LoadCSV("first\nsecond,2\n", -1);
		Assert.Equal(2, lCSV.RowNum);
		Assert.Equal("second", lCSV.Get(1, 0));
	}

	[Fact]
	public void CSVRowAndCSVTableReadTypedCellsAndDefaults()
	{
		CSVTable lTable = new CSVTable();
		lTable.Load("Name,Value0,Value1\nSpeed,1.25,-\nTint,255^0^51,10|20\n", "Name");

		// a device whose decimal separator is a comma reads the tables' points the same
		System.Globalization.CultureInfo lCulture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		// 1.25 × 1000 = 1250 even though the German culture reads a comma as the decimal
		// separator, so the parse ignores the current culture.
		try { Assert.Equal(1250, lTable.GetMilliIntValue("Speed", "Value0")); }
		finally { System.Globalization.CultureInfo.CurrentCulture = lCulture; }
		// A "-" cell counts as empty: the centi read falls back to 7 and the string read below
		// returns empty.
		Assert.Equal(7, lTable.TryGetCentiIntValue("Speed", "Value1", 7));
		Color lTint = lTable.GetColorValue("Tint", "Value0");
		// 255^0^51 gives r 255/255 = 1, g 0 and b 51/255 = 0.2, with alpha 1.
		Assert.Equal(new[] { 1f, 0f, 0.2f, 1f }, new[] { lTint.r, lTint.g, lTint.b, lTint.a }, (a, b) => Math.Abs(a - b) < 0.001f);
		Assert.Equal(new[] { "10", "20" }, lTable.GetStringSplitValue(lTable.GetRow("Tint"), "Value1"));
		Assert.Equal(string.Empty, lTable.GetStringValue(lTable.GetRow("Speed"), "Value1"));

		Assert.Equal(0, lTable.GetIntValue("Speed", "Missing"));
		Assert.Equal(Color.white, lTable.GetColorValue("Tint", "Missing"));
		Assert.Null(lTable.GetRow("Nope"));
		Assert.Equal(5, lTable.TryGetIntValue("Nope", "Value0", 5));
		Assert.Equal(string.Empty, lTable.GetStringValue("Nope", "Value0"));

		string lOut;
		Assert.False(lTable.GetRow("Speed").TryStringValue("Value1", out lOut, "d"));
		Assert.Equal("d", lOut);
	}

	[Fact]
	public void EveryTableFileIsWellFormedAndItsReferencesResolve()
	{
		foreach (string lPath in Directory.GetFiles(sTableDir, "*.csv"))
		{
			CSVObject lCSV = new CSVObject();
			lCSV.LoadCSV(File.ReadAllText(lPath), 0);
			int lColumns = lCSV.DataSet.GetLength(0);
			Assert.True(lCSV.RowNum > 0, lPath);
			// Runs to RowNum inclusive because row 0 is the header, so the first column of the
			// header and of every row must be non-empty.
			for (int lRow = 0; lRow <= lCSV.RowNum; lRow++)
				Assert.False(string.IsNullOrEmpty(lCSV.DataSet[0, lRow]), lPath + " row " + lRow);
			// The row dictionary has one entry per column, which fails if two header names repeat.
			Assert.Equal(lColumns, lCSV.GetRow(0).aValueDictionary.Count);
		}

		HashSet<string> lSkills = new HashSet<string>();
		CSVObject lSkillCSV = _Load("SkillTableCSV");
		for (int i = 0; i < lSkillCSV.RowNum; i++)
			lSkills.Add(lSkillCSV.GetRow(i).GetStringValue("이름"));
		CSVObject lCharCSV = _Load("CharacterTableCSV");
		Assert.True(lCharCSV.RowNum >= 2);
		for (int i = 0; i < lCharCSV.RowNum; i++)
		{
			foreach (string lColumn in new[] { "슈퍼 스프링 점프 스킬", "보호막 점프 스킬", "패시브 스킬 1", "콤보 스킬 1", "콤보 스킬 2" })
			{
				string lName = lCharCSV.GetRow(i).GetStringValue(lColumn);
				// A skill column may be empty; otherwise its name must appear in the skill table.
				Assert.True(lName.Length == 0 || lSkills.Contains(lName), lName);
			}
		}

		HashSet<int> lHeights = new HashSet<int>();
		CSVObject lBalanceCSV = _Load("BalancePlatformTableCSV");
		for (int i = 0; i < lBalanceCSV.RowNum; i++)
			lHeights.Add(lBalanceCSV.GetRow(i).GetMilliIntValue("거리"));
		CSVObject lMapCSV = _Load("MapTableCSV");
		Assert.True(lMapCSV.RowNum >= 3);
		for (int i = 0; i < lMapCSV.RowNum; i++)
		{
			CSVRow lMap = lMapCSV.GetRow(i);
			CSVObject lPlatforms = _Load(lMap.GetStringValue("PlatformTable"));
			for (int j = 0; j < lPlatforms.RowNum; j++)
				Assert.Contains(lPlatforms.GetRow(j).GetMilliIntValue("거리"), lHeights);
			CSVObject lEnvironment = _Load(lMap.GetStringValue("EnvironmentTable"));
			CSVObject lBlocks = _Load(lEnvironment.GetRow(0).GetStringValue("블럭 테이블"));
			// The layer count is read from the raw config text as the field after
			// "BlockLayerCount,", so a value of 4 allows layers 0 to 3.
			int lLayerCount = int.Parse(File.ReadAllText(Path.Combine(sTableDir, "GameConfigTableCSV.csv")).Split("BlockLayerCount,")[1].Split(',')[0]);
			for (int j = 0; j < lBlocks.RowNum; j++)
				Assert.InRange(lBlocks.GetRow(j).GetIntValue("레이어"), 0, lLayerCount - 1);
		}
	}

	// The literal keys the code hands to the localizing table: lookups, popup and button keys, LocalizingText keys and
	// the key variables that reach them.
	static readonly Regex sLiteralKey = new Regex("(?:GetLocalizingText\\(\\s*|ActionText\\(|(?:MessageBox|SetChangeLabelButton)\\((?:\"[^\"]*\"|[^;\"(])*?,\\s*"
		+ "|(?:\\w*[Ll]ocalizingKey|aKey|lKey|vPrimaryKey|i_localize_string|lCheckText|lOkButtonText|lCancelButtonText|lErrTitle)\\s*=\\s*)\"(\\w+)\"\\s*[,;)]");

	/// <summary>
	/// CallerFilePath fills in this source file's path at compile time, so the scan finds the
	/// source tree relative to the test's source, not to the build output.
	/// </summary>
	static string _Here([CallerFilePath] string pPath = "") => pPath;

	[Fact]
	public void EveryLiteralLocalizingKeyOfTheCodeHasItsRowInEveryLanguage()
	{
		HashSet<string> lKeys = new HashSet<string>();
		List<string> lMissing = new List<string>();
		foreach (string lPath in Directory.GetFiles(sTableDir, "Localizing*CSV.csv"))
		{
			CSVObject lCSV = _Load(Path.GetFileNameWithoutExtension(lPath));
			for (int i = 0; i < lCSV.RowNum; i++)
			{
				// A key counts if any Localizing file has it, and every empty cell of any row, the
				// Key column included, is reported with its column name.
				lKeys.Add(lCSV.GetRow(i).GetStringValue("Key"));
				foreach (KeyValuePair<string, string> lCell in lCSV.GetRow(i).aValueDictionary)
					if (lCell.Value.Length == 0)
						lMissing.Add(lCSV.GetRow(i).GetStringValue("Key") + ": " + lCell.Key);
			}
		}
		// Three levels up from this file reach the folder above tests, whose src holds the scanned
		// code; GetFiles without a search option reads only its top level.
		foreach (string lPath in Directory.GetFiles(Path.Combine(_Here(), "..", "..", "..", "src"), "*.cs"))
			foreach (Match lMatch in sLiteralKey.Matches(File.ReadAllText(lPath)))
				if (!lKeys.Contains(lMatch.Groups[1].Value))
					lMissing.Add(Path.GetFileName(lPath) + ": " + lMatch.Groups[1].Value);
		Assert.Empty(lMissing);
	}
}

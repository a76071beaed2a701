using System.Collections.Generic;
using System.Text;

/// <summary>
/// Comma-separated text with double-quoted cells ("" inside quotes is one quote). DataSet[column,
/// row] holds every line; the line at pHeaderRow names the columns and the lines after it are the
/// rows GetRow returns. A header row of -1 means no header: every line is a row.
/// </summary>
public class CSVObject
{
	private string[,] mDataSet;
	private List<CSVRow> mRows;
	private int mHeaderRow;

	public string[,] DataSet { get { return mDataSet; } }

	public int RowNum { get { return mRows.Count; } }

	public void LoadCSV(string pText, int pHeaderRow = 0)
	{
		mHeaderRow = pHeaderRow;
		List<List<string>> lLines = _Parse(pText ?? string.Empty);

		int lColumnNum = 0;
		for (int i = 0; i < lLines.Count; i++)
		{
			if (lLines[i].Count > lColumnNum)
				lColumnNum = lLines[i].Count;
		}

		mDataSet = new string[lColumnNum, lLines.Count];
		for (int lRow = 0; lRow < lLines.Count; lRow++)
		{
			for (int lCol = 0; lCol < lColumnNum; lCol++)
				mDataSet[lCol, lRow] = lCol < lLines[lRow].Count ? lLines[lRow][lCol] : string.Empty;
		}

		mRows = new List<CSVRow>();
		List<string> lHeader = (pHeaderRow >= 0 && pHeaderRow < lLines.Count) ? lLines[pHeaderRow] : null;
		for (int lRow = pHeaderRow + 1; lRow < lLines.Count; lRow++)
		{
			CSVRow lCSVRow = new CSVRow();
			if (lHeader != null)
			{
				for (int lCol = 0; lCol < lHeader.Count; lCol++)
					lCSVRow.aValueDictionary[lHeader[lCol]] = mDataSet[lCol, lRow];
			}
			mRows.Add(lCSVRow);
		}
	}

	public void UnloadCSV()
	{
		mDataSet = null;
		mRows.Clear();
	}

	public CSVRow GetRow(int pIdx)
	{
		return mRows[pIdx];
	}

	public string Get(int pRow, int pCol)
	{
		return mDataSet[pCol, mHeaderRow + 1 + pRow];
	}

	/// <summary>
	/// Splits into lines of cells; a quoted cell may hold commas, quotes and line breaks. Trailing
	/// empty lines are dropped, empty lines inside keep their place.
	/// </summary>
	private static List<List<string>> _Parse(string pText)
	{
		List<List<string>> lLines = new List<List<string>>();
		List<string> lLine = new List<string>();
		StringBuilder lCell = new StringBuilder();
		bool lInQuotes = false;

		for (int i = 0; i < pText.Length; i++)
		{
			char c = pText[i];
			if (lInQuotes)
			{
				if (c != '"')
					lCell.Append(c);
				else if (i + 1 < pText.Length && pText[i + 1] == '"')
					lCell.Append(pText[++i]);
				else
					lInQuotes = false;
			}
			else if (c == '"')
				lInQuotes = true;
			else if (c == ',')
			{
				lLine.Add(lCell.ToString());
				lCell.Length = 0;
			}
			else if (c == '\n')
			{
				lLine.Add(lCell.ToString());
				lCell.Length = 0;
				lLines.Add(lLine);
				lLine = new List<string>();
			}
			else if (c != '\r' && c != '\uFEFF')
				lCell.Append(c);
		}

		if (lCell.Length > 0 || lLine.Count > 0)
		{
			lLine.Add(lCell.ToString());
			lLines.Add(lLine);
		}

		while (lLines.Count > 0 && lLines[lLines.Count - 1].Count == 1 && lLines[lLines.Count - 1][0].Length == 0)
			lLines.RemoveAt(lLines.Count - 1);

		return lLines;
	}
}

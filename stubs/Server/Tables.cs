// Stands in for the game's servers: reads the game's own data tables (Resources/Tables0/*.csv) the
// way the servers would, for prices, odds, points and rewards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace StandIn
{
	public class Row : Dictionary<string, string>
	{
		public string S(string pCol, string pDefault = "") { return TryGetValue(pCol, out string v) && v.Trim().Length > 0 ? v.Trim() : pDefault; }
		public int I(string pCol, int pDefault = 0) { return int.TryParse(S(pCol), out int v) ? v : double.TryParse(S(pCol), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? (int)d : pDefault; }
		// The first of several candidate column names that the row has.
		public int I(int pDefault, params string[] pCols) { foreach (string c in pCols) if (S(c).Length > 0) return I(c, pDefault); return pDefault; }
	}

	public class Tables
	{
		readonly string mDir;
		readonly Dictionary<string, List<Row>> mCache = new Dictionary<string, List<Row>>();

		public Tables(string pDir) { mDir = pDir; }

		// Rows of the first named table that exists (empty when none does).
		public List<Row> Rows(params string[] pNames)
		{
			lock (mCache)
				foreach (string n in pNames)
				{
					if (mCache.TryGetValue(n, out List<Row> l)) return l;
					string lPath = PathOf(n);
					if (lPath == null) continue;
					return mCache[n] = Parse(File.ReadAllText(lPath));
				}
			return new List<Row>();
		}

		string PathOf(string pName)
		{
			if (mDir == null || !Directory.Exists(mDir)) return null;
			return Directory.GetFiles(mDir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == pName || Path.GetFileName(f) == pName);
		}

		public Row Find(string pTable, string pCol, int pValue) { return Rows(pTable).FirstOrDefault(r => r.I(pCol, int.MinValue) == pValue); }

		public string Config(string pName, int pValueIdx = 0, string pDefault = "")
		{
			Row r = Rows("GameConfigTableCSV").FirstOrDefault(x => x.S("Name") == pName);
			return r == null ? pDefault : r.S("Value" + pValueIdx, pDefault);
		}

		public int ConfigInt(string pName, int pDefault) { return int.TryParse(Config(pName), out int v) ? v : pDefault; }

		// Header row of column names, comma separated, cells in double quotes may hold commas,
		// newlines and doubled quotes.
		public static List<Row> Parse(string pText)
		{
			List<List<string>> lLines = new List<List<string>>();
			List<string> lCells = new List<string>();
			StringBuilder lCell = new StringBuilder();
			bool lQuoted = false;
			for (int i = 0; i < pText.Length; i++)
			{
				char c = pText[i];
				if (lQuoted)
				{
					if (c == '"' && i + 1 < pText.Length && pText[i + 1] == '"') { lCell.Append('"'); i++; }
					else if (c == '"') lQuoted = false;
					else lCell.Append(c);
				}
				else if (c == '"') lQuoted = true;
				else if (c == ',') { lCells.Add(lCell.ToString()); lCell.Clear(); }
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < pText.Length && pText[i + 1] == '\n') i++;
					lCells.Add(lCell.ToString()); lCell.Clear();
					if (lCells.Any(x => x.Length > 0)) lLines.Add(lCells);
					lCells = new List<string>();
				}
				else if (c != '\uFEFF') lCell.Append(c);
			}
			lCells.Add(lCell.ToString());
			if (lCells.Any(x => x.Length > 0)) lLines.Add(lCells);
			List<Row> lRows = new List<Row>();
			if (lLines.Count == 0) return lRows;
			List<string> lHeader = lLines[0].Select(h => h.Trim()).ToList();
			foreach (List<string> l in lLines.Skip(1))
			{
				Row r = new Row();
				for (int i = 0; i < lHeader.Count && i < l.Count; i++) r[lHeader[i]] = l[i];
				lRows.Add(r);
			}
			return lRows;
		}
	}
}

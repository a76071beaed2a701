/*
 * Parses CSV text through CSVObject, indexes the resulting rows by the text in one chosen key
 * column, and answers typed lookups by row key and column name. Load must run before any lookup,
 * because it creates both the parsed object and the row dictionary; calling Load again replaces
 * both. Each row-key accessor finds the row in the dictionary and hands the column read to that
 * CSVRow. The Get forms log an error and return a fixed fallback when the key is missing, while
 * the Try forms return the caller's default without logging. Overloads taking a CSVRow skip the
 * key lookup and forward straight to the row.
 */
using UnityEngine;
using System.Collections.Generic;
public class CSVTable 
{
	CSVObject mCSVObject;
	/// <summary>
	/// Maps key-column text to its row; it is created only in Load, so it is null until Load has
	/// run.
	/// </summary>
	Dictionary<string, CSVRow> mCSVRowDictionary;

	public CSVTable()
	{
	
	}

	public void Load(string pCSVText, string pKeyColumnName)
	{
		mCSVObject = new CSVObject();
		mCSVObject.LoadCSV(pCSVText, 0);
		
		//Row Dictionary 생성
		mCSVRowDictionary = new Dictionary<string, CSVRow>();
		for(int i=0; i<mCSVObject.RowNum; i++)
		{
			CSVRow tCSVRow = mCSVObject.GetRow(i);
			// Each row's key is read by column name, so with pKeyColumnName "ID" a row whose ID
			// cell is "sword" is stored under "sword".
			string tRowKey = tCSVRow.aValueDictionary[pKeyColumnName];
			// Only non-empty keys are indexed, so rows whose key is empty are never reachable
			// through the row-key lookups.
			if(tRowKey.Length > 0)
			{
				//중복 Key
				if(mCSVRowDictionary.ContainsKey(tRowKey))
				{
					// After this error is logged, Dictionary.Add on the next line throws
					// ArgumentException for the repeated key, so Load stops at the second
					// occurrence and later rows are not indexed.
					Logger.LogError("duplicate row key:" + tRowKey);
				}

				mCSVRowDictionary.Add(tRowKey, tCSVRow);
			}
		}
	}

	/// <summary>
	/// An absent key returns null without logging, so callers must check the result before reading
	/// columns from it.
	/// </summary>
	public CSVRow GetRow(string pRowKey)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow;
		}
		
		return null;
	}

	public string TryGetStringValue(string pRowKey, string pValueColumnName, string pDefault)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow.TryGetStringValue(pValueColumnName, pDefault);
		}
		
		return pDefault;
	}
	
	/// <summary>
	/// A missing row key logs an error and yields string.Empty; a present row passes the column
	/// lookup to CSVRow, including whatever it does for an unknown column.
	/// </summary>
	public string GetStringValue(string pRowKey, string pValueColumnName)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow.GetStringValue(pValueColumnName);
		}
		
		Logger.LogError("can't find row key:" + pRowKey);
		return string.Empty;
	}

	/// <summary>
	/// The row overloads let a caller fetch a row once with GetRow and read several columns without
	/// repeating the dictionary lookup; pCSVRow must be non-null, since it is dereferenced
	/// directly.
	/// </summary>
	public string GetStringValue(CSVRow pCSVRow, string pValueColumnName)
	{
		return pCSVRow.GetStringValue(pValueColumnName);
	}

	public string TryGetStringValue(CSVRow pCSVRow, string pValueColumnName, string pDefault)
	{
		return pCSVRow.TryGetStringValue(pValueColumnName , pDefault);
	}

	public bool TryGetBoolValue(string pRowKey, string pValueColumnName, bool pDefault)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow.TryGetBoolValue(pValueColumnName, pDefault);
		}
		
		return pDefault;
	}
	
	public bool GetBoolValue(string pRowKey, string pValueColumnName)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow.GetBoolValue(pValueColumnName);
		}
		
		Logger.LogError("can't find row key:" + pRowKey);
		// Returning false on a missing key means callers cannot tell it apart from a stored false
		// except through the logged error.
		return false;
	}

	public bool GetBoolValue(CSVRow pCSVRow, string pValueColumnName)
	{
		return pCSVRow.GetBoolValue(pValueColumnName);
	}
	
	public bool TryGetBoolValue(CSVRow pCSVRow, string pValueColumnName, bool pDefault)
	{
		return pCSVRow.TryGetBoolValue(pValueColumnName , pDefault);
	}

	public float TryGetFloatValue(string pRowKey, string pValueColumnName, float pDefault)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow.TryGetFloatValue(pValueColumnName, pDefault);
		}
		
		return pDefault;
	}
	
	public float GetFloatValue(string pRowKey, string pValueColumnName)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow.GetFloatValue(pValueColumnName);
		}
		
		Logger.LogError("can't find row key:" + pRowKey);
		// Missing row keys give 0.0f, matching the int accessors' fallback of 0.
		return 0.0f;
	}

	public float GetFloatValue(CSVRow pCSVRow, string pValueColumnName)
	{
		return pCSVRow.GetFloatValue(pValueColumnName);
	}

	public int TryGetIntValue(string pRowKey, string pValueColumnName, int pDefault)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return GetIntValue(tCSVRow, pValueColumnName);
		}
		
		return pDefault;
	}
	
	public int GetIntValue(string pRowKey, string pValueColumnName)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return GetIntValue(tCSVRow, pValueColumnName);
		}
		
		Logger.LogError("can't find row key:" + pRowKey);
		return 0;
	}

	public int GetIntValue(CSVRow pCSVRow, string pValueColumnName)
	{
		return pCSVRow.GetIntValue(pValueColumnName);
	}
	
	/// <summary>
	/// The centi, milli and percent variants only route by key here; any scaling of the cell text
	/// happens inside CSVRow.
	/// </summary>
	public int TryGetCentiIntValue(string pRowKey, string pValueColumnName, int pDefault)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow.TryGetCentiIntValue(pValueColumnName, pDefault);
		}
		
		return pDefault;
	}
	
	public int GetCentiIntValue(string pRowKey, string pValueColumnName)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return GetCentiIntValue(tCSVRow, pValueColumnName);
		}
		
		Logger.LogError("can't find row key:" + pRowKey);
		return 0;
	}

	public int GetCentiIntValue(CSVRow pCSVRow, string pValueColumnName)
	{
		return pCSVRow.GetCentiIntValue(pValueColumnName);
	}

	public int TryGetMilliIntValue(string pRowKey, string pValueColumnName, int pDefault)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow.TryGetMilliIntValue(pValueColumnName, pDefault);
		}
		
		return pDefault;
	}
	
	public int GetMilliIntValue(string pRowKey, string pValueColumnName)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return GetMilliIntValue(tCSVRow, pValueColumnName);
		}
		
		Logger.LogError("can't find row key:" + pRowKey);
		return 0;
	}
	
	public int GetMilliIntValue(CSVRow pCSVRow, string pValueColumnName)
	{
		return pCSVRow.GetMilliIntValue(pValueColumnName);
	}

	public int TryGetPercentIntValue(string pRowKey, string pValueColumnName, int pDefault)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return tCSVRow.TryGetPercentIntValue(pValueColumnName, pDefault);
		}
		
		return pDefault;
	}
	
	public int GetPercentIntValue(string pRowKey, string pValueColumnName)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return GetPercentIntValue(tCSVRow, pValueColumnName);
		}
		
		Logger.LogError("can't find row key:" + pRowKey);
		return 0;
	}
	
	public int GetPercentIntValue(CSVRow pCSVRow, string pValueColumnName)
	{
		return pCSVRow.GetPercentIntValue(pValueColumnName);
	}

	public Color TryGetColorValue(string pRowKey, string pValueColumnName, Color pDefault)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return GetColorValue(tCSVRow, pValueColumnName);
		}
		
		return pDefault;
	}
	
	public Color GetColorValue(string pRowKey, string pValueColumnName)
	{
		CSVRow tCSVRow;		
		if(mCSVRowDictionary.TryGetValue(pRowKey, out tCSVRow))
		{
			return GetColorValue(tCSVRow, pValueColumnName);
		}
		
		Logger.LogError("can't find row key:" + pRowKey);
		// A missing row key falls back to Color.white rather than a zero color.
		return Color.white;
	}

	public Color GetColorValue(CSVRow pCSVRow, string pValueColumnName)
	{
		return pCSVRow.GetColorValue(pValueColumnName);
	}


	/// <summary>
	/// Only a row overload exists for split values, so callers needing a key lookup call GetRow
	/// first.
	/// </summary>
	public string[] GetStringSplitValue(CSVRow pCSVRow, string pValueColumnName)
	{
		return pCSVRow.GetStringSplitValue(pValueColumnName);
	}

}

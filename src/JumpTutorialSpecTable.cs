/*
 * Loads the tutorial CSV and groups its rows by tutorial ID into ordered step lists, each step
 * carrying delays, an input value and two function-name strings. _LoadSpec, installed as the row
 * reader before Load runs, appends each row to its ID's list; GetSpec returns a whole list,
 * GetTutorial one step of it, and GetAllTutorialID the keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpTutorialSpec
{
	public int aIdx;
	public int aTutorialID;
	public int aSkipNextID;
	public float aStartDelay;
	public float aMsgDelay;
	public float aTouchDelay;
	public float aDisappearAddObjDelay;
	public int aInput;
	public string aExcuteFunction;
	public string aExceptFunction;
}

public class JumpTutorialSpecTable : CSVTableSingleton<JumpTutorialSpecTable>
{
	public static readonly string cCSVTablePath = "TutorialCSV";

	public static readonly string cTutorialIDColumnName = "ID";
	public static readonly string cTutorialSkipNextIDColumnName = "NextId";
	public static readonly string cTutorialStartDelayColumnName = "Start_Delay";
	public static readonly string cTutorialMsgDelayColumnName = "Msg_Delay";
	public static readonly string cTutorialTouchDelayColumnName = "Touch_Delay";
	public static readonly string cTutorialDisappearObjDelayColumnName = "Disappear_AddObj_Delay";
	public static readonly string cTutorialInputColumnName = "Input";
	public static readonly string cTutorialEndFunctionColumnName = "EndFunction";
	public static readonly string cTutorialExceptFunctionColumnName = "ExceptionFunction";

	/// <summary>
	/// Each list keeps rows in the order _LoadSpec received them; a step's aIdx is its position in
	/// that list.
	/// </summary>
	private Dictionary<int, List<JumpTutorialSpec>> mSpec = new Dictionary<int, List<JumpTutorialSpec>>();

	public JumpTutorialSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;

		Load(cCSVTablePath);
	}

	public List<JumpTutorialSpec> GetSpec(int pTutorialId)
	{
		if (mSpec.ContainsKey(pTutorialId))
		{
			return mSpec[pTutorialId];
		}

		return null;
	}

	/// <summary>
	/// Returns a new list on each call, so callers may change it without touching the table; the
	/// order follows the dictionary's enumeration.
	/// </summary>
	public List<int> GetAllTutorialID()
	{
		List<int> lTutorialId = new List<int>();

		foreach (KeyValuePair<int, List<JumpTutorialSpec>> lSpec in mSpec)
		{
			lTutorialId.Add(lSpec.Key);
		}

		return lTutorialId;
	}

	/// <summary>
	/// An unknown tutorial logs an error and returns null, while a pProgressIdx past the end of the
	/// list throws ArgumentOutOfRangeException.
	/// </summary>
	public JumpTutorialSpec GetTutorial(int pTutorialId, int pProgressIdx)
	{
		List<JumpTutorialSpec> lTutorialSpec = GetSpec(pTutorialId);
		if (lTutorialSpec != null)
		{
			return lTutorialSpec[pProgressIdx];
		}

		Logger.LogError("GetTutorial NULL!");
		return null;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpTutorialSpec lSpec = new JumpTutorialSpec();

		lSpec.aTutorialID = pCSVRow.GetIntValue(cTutorialIDColumnName);
		lSpec.aSkipNextID = pCSVRow.GetIntValue(cTutorialSkipNextIDColumnName);
		lSpec.aStartDelay = pCSVRow.GetFloatValue(cTutorialStartDelayColumnName);
		lSpec.aMsgDelay = pCSVRow.GetFloatValue(cTutorialMsgDelayColumnName);
		lSpec.aTouchDelay = pCSVRow.GetFloatValue(cTutorialTouchDelayColumnName);
		lSpec.aDisappearAddObjDelay = pCSVRow.GetFloatValue(cTutorialDisappearObjDelayColumnName);
		lSpec.aInput = pCSVRow.GetIntValue(cTutorialInputColumnName);
		lSpec.aExcuteFunction = pCSVRow.GetStringValue(cTutorialEndFunctionColumnName);
		lSpec.aExceptFunction = pCSVRow.GetStringValue(cTutorialExceptFunctionColumnName);

		// Rows with IDs 7, 7, 9, 7 give list 7 with aIdx 0, 1, 2 and list 9 with aIdx 0.
		List<JumpTutorialSpec> lTutorialList = null;

		if (mSpec.TryGetValue(lSpec.aTutorialID, out lTutorialList))
		{
			lSpec.aIdx = lTutorialList.Count;
			mSpec[lSpec.aTutorialID].Add(lSpec);
		}
		else
		{
			List<JumpTutorialSpec> lNewSpec = new List<JumpTutorialSpec>();
			lSpec.aIdx = 0;
			lNewSpec.Add(lSpec);

			mSpec.Add(lSpec.aTutorialID, lNewSpec);
		}
	}
}

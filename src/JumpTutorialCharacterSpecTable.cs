/*
 * Reads the tutorial free-character CSV into a dictionary keyed by character ID, each entry
 * holding that character's order value; GetSpec returns the entry or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpTutorialCharacterSpec
{
	public int aCharacterID;
	public int aOrder;
}

public class JumpTutorialCharacterSpecTable : CSVTableSingleton<JumpTutorialCharacterSpecTable>
{
	public static readonly string cCSVTablePath = "TutorialFreeCharacterCSV";

	public static readonly string cTutorialCharacterIDColumnName = "CharacterID";
	public static readonly string cTutorialOrderColumnName = "Order";

	/// <summary>
	/// The field initializer runs before the constructor body, so the dictionary already exists
	/// when the constructor calls Load.
	/// </summary>
	private Dictionary<int, JumpTutorialCharacterSpec> mSpec = new Dictionary<int, JumpTutorialCharacterSpec>();

	public JumpTutorialCharacterSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;

		Load(cCSVTablePath);
	}

	public JumpTutorialCharacterSpec GetSpec(int pCharacterID)
	{
		if (mSpec.ContainsKey(pCharacterID))
		{
			return mSpec[pCharacterID];
		}

		return null;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpTutorialCharacterSpec lSpec = new JumpTutorialCharacterSpec();

		lSpec.aCharacterID = pCSVRow.GetIntValue(cTutorialCharacterIDColumnName);
		lSpec.aOrder = pCSVRow.GetIntValue(cTutorialOrderColumnName);

		// Add throws ArgumentException if two rows share a character ID.
		mSpec.Add(lSpec.aCharacterID, lSpec);
	}
}

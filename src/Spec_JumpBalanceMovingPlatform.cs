/*
 * Loads the moving-platform balance table from CSV and picks a weighted random platform type from
 * one row. The constructor sets the row callback before calling Load, so every row passes through
 * _LoadSpec. _LoadSpec scales the height, reads one weight and one speed per platform type, and
 * stores the spec under the string from GetKey. GetSpec builds the same string to look a row up; a
 * miss logs an error and returns null. GetRandomMovingPlatformType uses the weight total that
 * _LoadSpec saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpBalanceMovingPlatformSpecTable : CSVTableSingleton<JumpBalanceMovingPlatformSpecTable>
{
	static public readonly string cCSVTablePath = "BalanceMovingPlatformTableCSV";

	static private readonly string cBalanceNoColumnName = "밸런스";
	static private readonly string cHeightColumnName = "거리";
	static private readonly string[] cMovingPlatformRatioColumnNames = new string[]
	{ 
		"기본 발판 확률",
		"스프링 확률",
		"진흙 확률",
		"왼쪽 컨베이어 확률",
		"오른쪽 컨베이어 확률"
	};

	static private readonly string[] cMovingPlatformSpeedColumnNames = new string[]
	{
		"기본 발판 이동 속도",
		"스프링 이동 속도",
		"진흙 이동 속도",
		"왼쪽 컨베이어 이동 속도",
		"오른쪽 컨베이어 이동 속도",

	};


	private Dictionary<string, JumpBalanceMovingPlatformSpec> mSpecs = new Dictionary<string, JumpBalanceMovingPlatformSpec>();

	public JumpBalanceMovingPlatformSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;

		Load(cCSVTablePath);
	}

	/// <summary>
	/// The height must match the scaled, truncated value stored at load time, because the key is an
	/// exact string.
	/// </summary>
	public JumpBalanceMovingPlatformSpec GetSpec(int pBalanceNo, int pHeight)
	{
		string key = JumpBalanceMovingPlatformSpec.GetKey(pBalanceNo, pHeight);

		if (mSpecs.ContainsKey(key))
			return mSpecs[key];

		Logger.LogError("JumpBalanceMovingPlatformSpec GetSpec, Spec is null, " + key);
		return null;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpBalanceMovingPlatformSpec lSpec = new JumpBalanceMovingPlatformSpec();

		lSpec.aBalanceNo = pCSVRow.GetIntValue(cBalanceNoColumnName);
		// The height is scaled into the table's key units. If GetMilliIntValue returns 2500 and
		// aJumpHeightScale is 1000, aHeight is 2500. Integer division drops any remainder.
		lSpec.aHeight = pCSVRow.GetMilliIntValue(cHeightColumnName) * 1000 / GameConfig.get.aJumpHeightScale;
		lSpec.mMovingPlatformRatioSum = 0;
		// Reads every type from index 0 through ConveyerRight inclusive. Each name array has five
		// entries, so ConveyerRight must be no higher than 4.
		for (int i = 0; i <= (int)JumpMapPlatformType.ConveyerRight; ++i)
		{
			lSpec.aMovingPlatformRatios[i] = pCSVRow.GetIntValue(cMovingPlatformRatioColumnNames[i]);
			// The running total is the range used for the random draw, so it has to include every
			// weight read above.
			lSpec.mMovingPlatformRatioSum += lSpec.aMovingPlatformRatios[i];
			lSpec.aMovingPlatformSpeeds[i] = pCSVRow.GetMilliIntValue(cMovingPlatformSpeedColumnNames[i]);
		}
		Logger.Log("Spec sum :" + lSpec.mMovingPlatformRatioSum); 
		// ToString returns GetKey, so a later row with the same balance number and height replaces
		// the earlier one.
		mSpecs[lSpec.ToString()] = lSpec;
	}
}

public class JumpBalanceMovingPlatformSpec
{
	public JumpBalanceMovingPlatformSpec()
	{
		aMovingPlatformRatios = new int[((int)JumpMapPlatformType.ConveyerRight)+1];
		aMovingPlatformSpeeds = new int[((int)JumpMapPlatformType.ConveyerRight)+1];
	}

	public int aBalanceNo { get; internal set; }
	public int aHeight { get; internal set; }
	public int[] aMovingPlatformRatios { get; internal set; }
	public int[] aMovingPlatformSpeeds { get; internal set; }

	internal int mMovingPlatformRatioSum;

	public override string ToString()
	{
		return GetKey(aBalanceNo, aHeight);
	}

	static public string GetKey(int pBalanceNo, int pHeight)
	{
		return string.Format("JumpBalanceMovingPlatformSpec<[{0}] Height={1}>", pBalanceNo, pHeight);
	}

	/// <summary>
	/// With weights [50,20,10,10,10] and a drawn value of 65: 65 is not below 50, so it becomes 15;
	/// 15 is below 20, so the result is type 1. The loop stops before ConveyerRight, so any value
	/// left after the first four weights returns ConveyerRight.
	/// </summary>
	public JumpMapPlatformType GetRandomMovingPlatformType(SyncRandom pSyncRandom)
	{
		int lRandom = pSyncRandom.Range(mMovingPlatformRatioSum);
		for (int i = 0; i < (int)JumpMapPlatformType.ConveyerRight; ++i)
		{
			if(lRandom < aMovingPlatformRatios[i])
				return (JumpMapPlatformType)i;
			lRandom -= aMovingPlatformRatios[i];
		}

		return JumpMapPlatformType.ConveyerRight;
	}
}

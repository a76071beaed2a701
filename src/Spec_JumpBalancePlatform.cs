/*
 * Loads the static-platform balance table from CSV, keyed by balance number and height. Each row
 * gives a weight per platform type, per-type weights for each tile count, the moving-platform
 * probability, conveyor speed, mud and spring bonuses, and distance limits for the next platform.
 * The constructor fills the static trap lookup tables first and then sets the row callback before
 * Load, so both are ready before any row is parsed. At run time, GetSpec finds a row.
 * GetRandomStaticPlatformType and GetRandomTileCount then make weighted draws against totals
 * stored during loading.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpBalancePlatformSpecTable : CSVTableSingleton<JumpBalancePlatformSpecTable>
{
	static public readonly string cCSVTablePath = "BalancePlatformTableCSV";

	static private readonly string cBalanceNoColumnName = "밸런스";
	static private readonly string cHeightColumnName = "거리";
	static private readonly string[] cStaticPlatformRatioColumnNames = new string[]
	{ 
		"기본 발판 확률",
		"스프링 확률",
		"진흙 확률",
		"왼쪽 컨베이어 확률",
		"오른쪽 컨베이어 확률",
		"막힘 발판 확률",
		"회전판 확률",
		"슈퍼 스프링 확률"
	};

	static private readonly string[] cPlatformTileCountPrefixs = new string[]
	{
		"기본 발판 ",
		"스프링 ",
		"진흙 ",
		"왼쪽 컨베이어 ",
		"오른쪽 컨베이어 ",
		"막힘 발판 ",
		"회전판 ",
		"슈퍼 스프링 "
	};

	/// <summary>
	/// Joined with a type prefix and a count to form a column name, such as "스프링 " + "3" + "칸 확률".
	/// </summary>
	static private readonly string cTileCountPostfix = "칸 확률";

	static private readonly string cMovingPlatformRatioColumnName = "이동 발판 확률";

	static private readonly string cConveyerSpeedColumnName = "컨베이어 속도";

	static private readonly string cMudMoveBonusPercentColumnName = "진흙 이동 배율";
	static private readonly string cMudJumpBonusPercentColumnName = "진흙 점프 배율";
	static private readonly string cSpringJumpBonusPercentColumnName  = "스프링 점프 배율";

	static private readonly string  cNextPlatformXDistanceMinColumnName = "발판 X축 거리 최소";
	static private readonly string  cNextPlatformXDistanceMaxColumnName = "발판 X축 거리 최대";

	static private readonly string  cNextPlatformHeightMinColumnName = "가까운 높이";
	static private readonly string  cNextPlatformHeightMaxColumnName = "먼 높이";

	static private readonly string cSpeedScaleCorrectionColumnName = "DAMP/M";

	private Dictionary<string, JumpBalancePlatformSpec> mSpecs = new Dictionary<string, JumpBalancePlatformSpec>();

	public JumpBalancePlatformSpecTable()
	{
		// Runs before Load so that GetTrapType and CheckBlockHorizontalMove work as soon as the
		// table exists.
		JumpBalancePlatformSpec.SetUpStaticProperty();
		
		aCSVReaderDelegate = _LoadSpec;

		Load(cCSVTablePath);
	}

	public JumpBalancePlatformSpec GetSpec(int pBalanceNo, int pHeight)
	{
		string key = JumpBalancePlatformSpec.GetKey(pBalanceNo, pHeight);

		if (mSpecs.ContainsKey(key))
			return mSpecs[key];

		Logger.LogError("JumpBalancePlatformSpec GetSpec, Spec is null, " + key);
		return null;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpBalancePlatformSpec lSpec = new JumpBalancePlatformSpec();

		lSpec.aBalanceNo = pCSVRow.GetIntValue(cBalanceNoColumnName);
		lSpec.aHeight = pCSVRow.GetMilliIntValue(cHeightColumnName) * 1000 / GameConfig.get.aJumpHeightScale;
		lSpec.mStaticPlatformRatioSum = 0;
		// Reads type weights from index 0 through TrapSpring inclusive. The arrays are sized up to
		// TrapSuperSpring, so any entries after TrapSpring stay zero.
		for (int i = 0; i <= (int)JumpMapPlatformType.TrapSpring; ++i)
		{
			lSpec.aStaticPlatformRatios[i] = pCSVRow.GetIntValue(cStaticPlatformRatioColumnNames[i]);
			lSpec.mStaticPlatformRatioSum += lSpec.aStaticPlatformRatios[i];
			lSpec.mPlatformTileCountRatioSums[i] = 0;
			// Both ends of the count range are read. Count j goes into slot j -
			// aPlatformTileCountMin, so slot 0 holds the smallest count.
			for (int j = GameConfig.get.aPlatformTileCountMin; j <= GameConfig.get.aPlatformTileCountMax; ++j)
			{
				string lColumnName = cPlatformTileCountPrefixs[i] + j.ToString() + cTileCountPostfix;
				lSpec.aPlatformTileCountRatios[i, j - GameConfig.get.aPlatformTileCountMin] = pCSVRow.GetIntValue(lColumnName);
				lSpec.mPlatformTileCountRatioSums[i] += lSpec.aPlatformTileCountRatios[i, j - GameConfig.get.aPlatformTileCountMin];
			}
		}
		int lMovingPlatformRatio = pCSVRow.GetIntValue(cMovingPlatformRatioColumnName);
		// Turns the moving weight into a share in units of 1/10000. With a moving weight of 20 and
		// a static total of 80, the result is 20*10000/100 = 2000. The long math keeps
		// weight*10000 from overflowing int. The sum of the two weights must be above zero, or the
		// division throws.
		lSpec.aMovingPlatformProb = (int)(lMovingPlatformRatio * 10000L / (lMovingPlatformRatio + lSpec.mStaticPlatformRatioSum));
		lSpec.aConveyerSpeed = pCSVRow.GetMilliIntValue(cConveyerSpeedColumnName);

		lSpec.aMudMoveBonusPercent = pCSVRow.GetCentiIntValue(cMudMoveBonusPercentColumnName);
		lSpec.aMudJumpBonusPercent = pCSVRow.GetCentiIntValue(cMudJumpBonusPercentColumnName);
		lSpec.aSpringJumpBonusPercent = pCSVRow.GetCentiIntValue(cSpringJumpBonusPercentColumnName);

		lSpec.aNextPlatformXDistanceMin = pCSVRow.GetMilliIntValue(cNextPlatformXDistanceMinColumnName);
		lSpec.aNextPlatformXDistanceMax = pCSVRow.GetMilliIntValue(cNextPlatformXDistanceMaxColumnName);
		// The height limits use the same scaling as aHeight. The X distance limits above are not
		// scaled.
		lSpec.aNextPlatformHeightMin = pCSVRow.GetMilliIntValue(cNextPlatformHeightMinColumnName) * 1000 / GameConfig.get.aJumpHeightScale;
		lSpec.aNextPlatformHeightMax = pCSVRow.GetMilliIntValue(cNextPlatformHeightMaxColumnName) * 1000 / GameConfig.get.aJumpHeightScale;

		lSpec.aSpeedScaleCorrection = pCSVRow.GetMilliIntValue(cSpeedScaleCorrectionColumnName);

		// Rows with the same balance number and height overwrite each other, just as in the
		// moving-platform table.
		mSpecs[lSpec.ToString()] = lSpec;
	}
}

public class JumpBalancePlatformSpec
{
	public JumpBalancePlatformSpec()
	{
		aStaticPlatformRatios = new int[((int)JumpMapPlatformType.TrapSuperSpring)+1];
		// The second dimension holds one slot per tile count from min to max. GameConfig must be
		// loaded before any spec is built.
		aPlatformTileCountRatios = new int[((int)JumpMapPlatformType.TrapSuperSpring)+1, GameConfig.get.aPlatformTileCountMax - GameConfig.get.aPlatformTileCountMin + 1];
		mPlatformTileCountRatioSums = new int[((int)JumpMapPlatformType.TrapSuperSpring)+1];
	}

	public int aBalanceNo { get; internal set; }
	public int aHeight { get; internal set; }
	public int[] aStaticPlatformRatios { get; internal set; }
	public int[,] aPlatformTileCountRatios { get; internal set; }
	public int aMovingPlatformProb { get; internal set; }
	public int[] aTileCountRatios { get; internal set; }
	public int aConveyerSpeed { get; internal set; }
	public int aMudMoveBonusPercent { get; internal set; }
	public int aMudJumpBonusPercent { get; internal set; }
	public int aSpringJumpBonusPercent { get; internal set; }
	public int aNextPlatformXDistanceMin { get; internal set; }
	public int aNextPlatformXDistanceMax { get; internal set; }
	public int aNextPlatformHeightMin { get; internal set; }
	public int aNextPlatformHeightMax { get; internal set; }
	public int aSpeedScaleCorrection { get; internal set; }

	internal int mStaticPlatformRatioSum;
	/// <summary>
	/// One tile-count weight total per platform type, filled during loading and used as the draw
	/// range in GetRandomTileCount.
	/// </summary>
	internal int[] mPlatformTileCountRatioSums;

	public override string ToString()
	{
		return GetKey(aBalanceNo, aHeight);
	}

	static public string GetKey(int pBalanceNo, int pHeight)
	{
		return string.Format("JumpBalancePlatformSpec<[{0}] Height={1}>", pBalanceNo, pHeight);
	}

	/// <summary>
	/// Maps a platform type index to its trap kind. It stays null until SetUpStaticProperty runs.
	/// </summary>
	static JumpMapPlatformTrapType[] sTrapTypes;

	public JumpMapPlatformType GetRandomStaticPlatformType(SyncRandom pSyncRandom)
	{
		int lRandom = pSyncRandom.Range(mStaticPlatformRatioSum);
		// Walks the types below TrapSpring, subtracting each weight as it passes. Whatever is left
		// after them returns TrapSpring.
		for (int i = 0; i < (int)JumpMapPlatformType.TrapSpring; ++i)
		{
			if(lRandom < aStaticPlatformRatios[i])
				return (JumpMapPlatformType)i;
			lRandom -= aStaticPlatformRatios[i];
		}

		return JumpMapPlatformType.TrapSpring;
	}

	/// <summary>
	/// With min 1, max 3, weights [30,50,20] and a drawn value of 85: 85 becomes 55 after the first
	/// weight, then 5 after the second. The loop stops before max, so the result is 3. The last
	/// count always takes the remainder.
	/// </summary>
	public int GetRandomTileCount(SyncRandom pSyncRandom, JumpMapPlatformType pPlatformType)
	{
		int lPlatformTypeIdx = (int)pPlatformType;
		int lRandom = pSyncRandom.Range(mPlatformTileCountRatioSums[lPlatformTypeIdx]);
		for (int i = GameConfig.get.aPlatformTileCountMin; i < GameConfig.get.aPlatformTileCountMax; ++i)
		{
			int lCountIdx = i - GameConfig.get.aPlatformTileCountMin;
			if(lRandom < aPlatformTileCountRatios[lPlatformTypeIdx, lCountIdx])
				return i;

			lRandom -= aPlatformTileCountRatios[lPlatformTypeIdx, lCountIdx];
		}

		return GameConfig.get.aPlatformTileCountMax;
	}

	static public JumpMapPlatformTrapType GetTrapType(JumpMapPlatformType pType)
	{
		return sTrapTypes[(int)pType];
	}

	static bool[] sBlockHorizontalMoveFlags;

	/// <summary>
	/// Indexed by the trap event's integer value, so the event must fall within the four entries
	/// set in SetUpStaticProperty.
	/// </summary>
	static public bool CheckBlockHorizontalMove(JumpMapPlatformTrapEvent pTrapEvent)
	{
		return sBlockHorizontalMoveFlags[(int)pTrapEvent];
	}

	static public void SetUpStaticProperty()
	{
		sTrapTypes = new JumpMapPlatformTrapType[((int)JumpMapPlatformType.TrapSuperSpring) + 1];
		for (int i = 0; i <= (int)JumpMapPlatformType.TrapSuperSpring; ++i)
		{
			// Every type starts as None, and only the three trap types below are overwritten.
			sTrapTypes[i] = JumpMapPlatformTrapType.None;
		}

		sTrapTypes[(int)JumpMapPlatformType.TrapBlock] = JumpMapPlatformTrapType.Block;
		sTrapTypes[(int)JumpMapPlatformType.TrapHole] = JumpMapPlatformTrapType.Hole;
		sTrapTypes[(int)JumpMapPlatformType.TrapSpring] = JumpMapPlatformTrapType.Spring;

		sBlockHorizontalMoveFlags = new bool[4]
		{
			false,                                          // JumpMapPlatformTrapEvent.None
			true,                                           // JumpMapPlatformTrapEvent.Block
			true,                                           // JumpMapPlatformTrapEvent.Hole
			false                                           // JumpMapPlatformTrapEvent.Spring
		};
	}
}

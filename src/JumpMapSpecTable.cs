/*
 * The constructor reads every map row through _LoadSpec into mSpecList, fixes the list as aSpecs,
 * then loads the sub-tables for GameConfig's default balance number. Lookups go by row index, by
 * spec number or by name. LoadBalance can be called again later to switch every map's sub-tables
 * to another balance number; the table paths kept on each JumpMapSpec make that possible.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The maps, one a row in table order; LoadBalance loads each map's platform, moving platform,
/// item and environment tables for a balance number.
/// </summary>
public class JumpMapSpecTable : CSVTableSingleton<JumpMapSpecTable>
{
	public static readonly string cCSVTablePath = "MapTableCSV";

	private static readonly string cSpecNoColumnName = "SpecNo";
	private static readonly string cSpecNameColumnName = "Name";
	private static readonly string cLabelKeyColumnName = "LabelKey";
	private static readonly string cBettingPriceColumnName = "BettingPrice";
	private static readonly string cMinBettingEntranceColumnName = "MinBettingEntrance";
	private static readonly string cMatchPrizeColumnName = "MatchPrize";
	private static readonly string cMatchTexColumnName = "MatchTex";
	private static readonly string cInsuranceRewardColumnName = "InsuranceReward";
	private static readonly string cInsuranceIconColumnName = "InsuranceIcon";
	private static readonly string cOpenConditionChannelColumnName = "OpenConditionChannel";
	private static readonly string cOpenConditionValueColumnName = "OpenConditionValue";
	private static readonly string cOpenRewardValueColumnName = "OpenRewardValue";
	private static readonly string cStartPackageColumnName = "StartPackage";
	private static readonly string cStagePrizeColorColumnName = "StagePrizeColor";  // R^G^B
	private static readonly string cAssetBundleColumnName = "AssetBundle";
	private static readonly string cMatchBGPathColumnName = "MatchBGPath";
	private static readonly string cLobbyStagePathColumnName = "LobbyStagePath";
	private static readonly string cPlatformTableColumnName = "PlatformTable";
	private static readonly string cMovingPlatformTableColumnName = "MovingPlatformTable";
	private static readonly string cEnvironmentTableColumnName = "EnvironmentTable";

	/// <summary>
	/// Filled only while Load runs in the constructor; afterwards aSpecs is the fixed copy.
	/// </summary>
	private List<JumpMapSpec> mSpecList = new List<JumpMapSpec>();

	public JumpMapSpecTable()
	{
		// The reader delegate must be set before Load, and aSpecs only after it, because _LoadSpec
		// fills mSpecList during Load; LoadBalance comes last because it walks aSpecs.
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);

		aSpecs = mSpecList.ToArray();
		aSpecCount = aSpecs.Length;
		// Reads GameConfig here, so its default balance number must already be available.
		LoadBalance(GameConfig.get.aDefaultBalanceNo);
	}

	public int aBalanceNo { get; private set; }
	public JumpMapSpec[] aSpecs { get; private set; }
	public int aSpecCount { get; private set; }

	/// <summary>
	/// There is no range check: an index outside 0 to aSpecCount - 1 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public JumpMapSpec GetSpecByIdx(int pIdx)
	{
		return aSpecs[pIdx];
	}

	/// <summary>
	/// Linear search in table order; with duplicate numbers the first row wins, and null means no
	/// match.
	/// </summary>
	public JumpMapSpec FindSpec(int pSpecNo)
	{
		for (int i = 0; i < aSpecCount; i++)
		{
			if (aSpecs[i].aSpecNo == pSpecNo)
				return aSpecs[i];
		}
		return null;
	}

	/// <summary>
	/// The same search by name, compared with ==, so case must match exactly.
	/// </summary>
	public JumpMapSpec FindSpec(string pSpecName)
	{
		for (int i = 0; i < aSpecCount; i++)
		{
			if (aSpecs[i].aSpecName == pSpecName)
				return aSpecs[i];
		}
		return null;
	}

	/// <summary>
	/// Replaces the sub-tables of every map, so the balance specs of pBalanceNo must exist.
	/// </summary>
	public void LoadBalance(int pBalanceNo)
	{
		aBalanceNo = pBalanceNo;

		for (int i = 0; i < aSpecCount; i++)
		{
			JumpMapSpec lSpec = aSpecs[i];

			// Each call builds new table objects, so a table taken from a spec before the call
			// keeps the old balance's data.
			lSpec.aPlatformSpecTable = new JumpMapPlatformSpecTable();
			lSpec.aPlatformSpecTable.Load(pBalanceNo, lSpec.mPlatformTablePath);

			lSpec.aMovingPlatformSpecTable = new JumpMapMovingPlatformSpecTable();
			lSpec.aMovingPlatformSpecTable.Load(pBalanceNo, lSpec.mMovingPlatformTablePath);

			lSpec.aItemSpecTable = new JumpMapItemSpecTable();
			// The item table takes only the balance number, not a path from the map row.
			lSpec.aItemSpecTable.Load(pBalanceNo);

			lSpec.aEnvironmentSpecTable = new JumpMapEnvironmentSpecTable();
			// The environment table does not depend on the balance number, but it is rebuilt on
			// every call as well.
			lSpec.aEnvironmentSpecTable.Load(lSpec.aSpecName, lSpec.mAssetBundle, lSpec.mEnvironmentTablePath);
		}
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpMapSpec lSpec = new JumpMapSpec();
		// aIdx is the row index from the reader, so it matches the spec's position in aSpecs.
		lSpec.aIdx = pRowIdx;
		lSpec.aSpecNo = pCSVRow.GetIntValue(cSpecNoColumnName);
		lSpec.aSpecName = pCSVRow.GetStringValue(cSpecNameColumnName);
		lSpec.aLabelKey = pCSVRow.GetStringValue(cLabelKeyColumnName);

		lSpec.aBettingPrice = pCSVRow.GetIntValue(cBettingPriceColumnName);
		lSpec.aMinBettingEntrance = pCSVRow.GetIntValue(cMinBettingEntranceColumnName);
		lSpec.aMatchPrize = pCSVRow.GetIntValue(cMatchPrizeColumnName);
		lSpec.aMatchTex = pCSVRow.GetIntValue(cMatchTexColumnName);
		lSpec.aInsuranceReward = pCSVRow.GetIntValue(cInsuranceRewardColumnName);
		lSpec.aInsuranceIcon = pCSVRow.GetStringValue(cInsuranceIconColumnName);
		lSpec.aOpenConditionChannel = pCSVRow.GetIntValue(cOpenConditionChannelColumnName);
		lSpec.aOpenConditionValue = pCSVRow.GetIntValue(cOpenConditionValueColumnName);
		lSpec.aOpenRewardValue = pCSVRow.GetIntValue(cOpenRewardValueColumnName);
		lSpec.aStartPackage = pCSVRow.GetIntValue(cStartPackageColumnName);

		Color lColor = pCSVRow.GetColorValue(cStagePrizeColorColumnName);
		// Color channels become integers from 0 to 255: a channel of 0.2 gives RoundToInt(51) =
		// 51.
		lSpec.aStagePrizeColorR = Mathf.RoundToInt(lColor.r * 255);
		lSpec.aStagePrizeColorG = Mathf.RoundToInt(lColor.g * 255);
		lSpec.aStagePrizeColorB = Mathf.RoundToInt(lColor.b * 255);

		// The bundle is read first because both asset keys below are built from it.
		lSpec.mAssetBundle = pCSVRow.GetStringValue(cAssetBundleColumnName);
		lSpec.aMatchBGKey = AssetManager.get.CreateAssetKey(lSpec.mAssetBundle, pCSVRow.GetStringValue(cMatchBGPathColumnName));
		lSpec.aLobbyStageKey = AssetManager.get.CreateAssetKey(lSpec.mAssetBundle, pCSVRow.GetStringValue(cLobbyStagePathColumnName));

		// Only the paths are kept here; LoadBalance loads the tables themselves.
		lSpec.mPlatformTablePath = pCSVRow.GetStringValue(cPlatformTableColumnName);
		lSpec.mMovingPlatformTablePath = pCSVRow.GetStringValue(cMovingPlatformTableColumnName);
		lSpec.mEnvironmentTablePath = pCSVRow.GetStringValue(cEnvironmentTableColumnName);

		mSpecList.Add(lSpec);
	}
}

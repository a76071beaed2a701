using System;

/// <summary>
/// The static platforms of one map for one balance: each row of the map's platform table gives a
/// height, from which the balance spec of that height applies, and the prefabs, one per platform
/// type at "<path><type name>".
/// </summary>
public class JumpMapPlatformSpecTable
{
	private const int cStaticSubTypeCount = 2;

	private static readonly string cHeightColumnName = "거리";
	private static readonly string cPrefabBundleColumnName = "프리팹 번들";
	private static readonly string cPrefabPathColumnName = "프리팹 경로";

	public int aBalanceNo { get; private set; }
	public JumpMapPlatformSpec[] aSpecs { get; private set; }
	public int aLastSpecIdx { get; private set; }

	public void Load(int pBalanceNo, string pCSVTablePath)
	{
		aBalanceNo = pBalanceNo;

		CSVObject lCSVObject = new CSVObject();
		lCSVObject.LoadCSV(GameManager.main.vPatchMgr.LoadCSVText(pCSVTablePath), 0);

		Array lTypes = Enum.GetValues(typeof(JumpMapPlatformType));
		aSpecs = new JumpMapPlatformSpec[lCSVObject.RowNum];
		for (int lRowIdx = 0; lRowIdx < lCSVObject.RowNum; lRowIdx++)
		{
			CSVRow lCSVRow = lCSVObject.GetRow(lRowIdx);
			JumpMapPlatformSpec lSpec = new JumpMapPlatformSpec();
			lSpec.aIdx = lRowIdx;
			lSpec.aHeight = lCSVRow.GetMilliIntValue(cHeightColumnName) * 1000 / GameConfig.get.aJumpHeightScale;
			lSpec.aBalanceSpec = JumpBalancePlatformSpecTable.get.GetSpec(aBalanceNo, lSpec.aHeight);

			string lBundle = lCSVRow.GetStringValue(cPrefabBundleColumnName);
			string lPath = lCSVRow.GetStringValue(cPrefabPathColumnName);
			lSpec.aStaticPlatformAssetKeys = new AssetKey[cStaticSubTypeCount, lTypes.Length, GameConfig.get.aPlatformTileCountMax + 1];
			foreach (JumpMapPlatformType lType in lTypes)
			{
				AssetKey lAssetKey = AssetManager.get.CreateAssetKey(lBundle, lPath + lType);
				for (int lSubType = 0; lSubType < cStaticSubTypeCount; lSubType++)
				{
					// Ground always uses tile slot 0, the other types the slot of their tile count.
					if (lType == JumpMapPlatformType.Ground)
						lSpec.aStaticPlatformAssetKeys[lSubType, (int)lType, 0] = lAssetKey;
					else
						for (int lTile = GameConfig.get.aPlatformTileCountMin; lTile <= GameConfig.get.aPlatformTileCountMax; lTile++)
							lSpec.aStaticPlatformAssetKeys[lSubType, (int)lType, lTile] = lAssetKey;
				}
			}
			aSpecs[lRowIdx] = lSpec;
		}

		aLastSpecIdx = aSpecs.Length - 1;
		lCSVObject.UnloadCSV();
	}
}

/// <summary>
/// The moving platforms of one map for one balance, read like JumpMapPlatformSpecTable; the prefab
/// of a type is "<path><type name>".
/// </summary>
public class JumpMapMovingPlatformSpecTable
{
	/// <summary>
	/// Header names of the distance, prefab bundle and prefab path columns, the same ones
	/// JumpMapPlatformSpecTable reads.
	/// </summary>
	private static readonly string cHeightColumnName = "거리";
	private static readonly string cPrefabBundleColumnName = "프리팹 번들";
	private static readonly string cPrefabPathColumnName = "프리팹 경로";

	public int aBalanceNo { get; private set; }
	public JumpMapMovingPlatformSpec[] aSpecs { get; private set; }
	public int aLastSpecIdx { get; private set; }

	public void Load(int pBalanceNo, string pCSVTablePath)
	{
		aBalanceNo = pBalanceNo;

		CSVObject lCSVObject = new CSVObject();
		lCSVObject.LoadCSV(GameManager.main.vPatchMgr.LoadCSVText(pCSVTablePath), 0);

		aSpecs = new JumpMapMovingPlatformSpec[lCSVObject.RowNum];
		for (int lRowIdx = 0; lRowIdx < lCSVObject.RowNum; lRowIdx++)
		{
			CSVRow lCSVRow = lCSVObject.GetRow(lRowIdx);
			JumpMapMovingPlatformSpec lSpec = new JumpMapMovingPlatformSpec();
			lSpec.aIdx = lRowIdx;
			lSpec.aBalanceNo = aBalanceNo;
			// Height is the distance value times 1000 divided by the height scale, truncated: a
			// value of 2500 with a scale of 100 gives 25000.
			lSpec.aHeight = lCSVRow.GetMilliIntValue(cHeightColumnName) * 1000 / GameConfig.get.aJumpHeightScale;
			lSpec.aBalanceSpec = JumpBalanceMovingPlatformSpecTable.get.GetSpec(aBalanceNo, lSpec.aHeight);

			string lBundle = lCSVRow.GetStringValue(cPrefabBundleColumnName);
			string lPath = lCSVRow.GetStringValue(cPrefabPathColumnName);
			// One asset key per platform type, named as the path plus the type's enum name, goes
			// into every tile slot from the minimum to the maximum tile count; slots below the
			// minimum are not written.
			for (int lType = 0; lType < lSpec.aMovingPlatformAssetKeys.GetLength(0); lType++)
			{
				AssetKey lAssetKey = AssetManager.get.CreateAssetKey(lBundle, lPath + (JumpMapPlatformType)lType);
				for (int lTile = GameConfig.get.aPlatformTileCountMin; lTile <= GameConfig.get.aPlatformTileCountMax; lTile++)
					lSpec.aMovingPlatformAssetKeys[lType, lTile] = lAssetKey;
			}
			aSpecs[lRowIdx] = lSpec;
		}

		// This is -1 when the table has no rows.
		aLastSpecIdx = aSpecs.Length - 1;
		lCSVObject.UnloadCSV();
	}
}

/*
 * Reads the costume CSV into specs keyed by the Index column. _LoadSpec turns bundle and path
 * pairs into AssetKeys through AssetManager, so AssetManager.get must be usable when the table is
 * constructed; the icon and the prefabs come from separate bundle columns. FindSpec returns null
 * for an unknown index.
 */
using System.Collections.Generic;

public class JumpUpgradeCostumeSpecTable : CSVTableSingleton<JumpUpgradeCostumeSpecTable>
{
	public static readonly string cCSVTablePath = "UpgradeCostumeCSV";

	private static readonly string cIdxColumnName = "Index";
	private static readonly string cLabelKeyColumnName = "LabelKey";
	private static readonly string cIconBundleColumnName = "IconBundle";
	private static readonly string cIconPathColumnName = "IconPath";
	private static readonly string cPrefabBundleColumnName = "PrefabBundle";
	private static readonly string cLobbyPrefabPathColumnName = "LobbyPrefabPath";
	private static readonly string cStagePrefabPathColumnName = "StagePrefabPath";
	private static readonly string cMatchingPrefabPathColumnName = "MatchingPrefabPath";

	private Dictionary<int, JumpUpgradeCostumeSpec> mSpecs = new Dictionary<int, JumpUpgradeCostumeSpec>();

	public JumpUpgradeCostumeSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpUpgradeCostumeSpec FindSpec(int pIdx)
	{
		JumpUpgradeCostumeSpec lSpec;
		mSpecs.TryGetValue(pIdx, out lSpec);
		return lSpec;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpUpgradeCostumeSpec lSpec = new JumpUpgradeCostumeSpec();
		lSpec.aIdx = pCSVRow.GetIntValue(cIdxColumnName);
		lSpec.aLabelKey = pCSVRow.GetStringValue(cLabelKeyColumnName);

		string lIconPath = pCSVRow.GetStringValue(cIconPathColumnName);
		// The same path is also cut below to form the icon name.
		lSpec.aIconAssetKey = AssetManager.get.CreateAssetKey(pCSVRow.GetStringValue(cIconBundleColumnName), lIconPath);
		// The icon name is the last path segment, e.g. "CharacterIcons/char_1001" gives "char_1001".
		lSpec.aIconName = lIconPath.Substring(lIconPath.LastIndexOf('/') + 1);

		// All three prefabs share this one bundle; only their paths differ.
		string lPrefabBundle = pCSVRow.GetStringValue(cPrefabBundleColumnName);
		lSpec.aLobbyPrefabAssetKey = AssetManager.get.CreateAssetKey(lPrefabBundle, pCSVRow.GetStringValue(cLobbyPrefabPathColumnName));
		lSpec.aStagePrefabAssetKey = AssetManager.get.CreateAssetKey(lPrefabBundle, pCSVRow.GetStringValue(cStagePrefabPathColumnName));
		lSpec.aMatchingPrefabAssetKey = AssetManager.get.CreateAssetKey(lPrefabBundle, pCSVRow.GetStringValue(cMatchingPrefabPathColumnName));

		// A repeated Index replaces the earlier spec.
		mSpecs[lSpec.aIdx] = lSpec;
	}
}

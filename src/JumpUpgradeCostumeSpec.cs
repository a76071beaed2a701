/// <summary>
/// Holds one costume row: a label key, an icon name, and asset keys for its icon and its lobby,
/// stage and matching prefabs.
/// </summary>
public class JumpUpgradeCostumeSpec
{
	public int aIdx { get; internal set; }
	public string aLabelKey { get; internal set; }
	public string aIconName { get; internal set; }
	public AssetKey aIconAssetKey { get; internal set; }
	public AssetKey aLobbyPrefabAssetKey { get; internal set; }
	public AssetKey aStagePrefabAssetKey { get; internal set; }
	public AssetKey aMatchingPrefabAssetKey { get; internal set; }
}

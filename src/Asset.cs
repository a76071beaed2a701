using UnityEngine;

public class Asset
{
	/// <summary>
	/// Text of a TextAsset in an asset bundle (in resource mode, Resources/&lt;bundle&gt;/&lt;path&gt;);
	/// empty when it can't be loaded, which AssetManager logs.
	/// </summary>
	public static string LoadText(string pAssetBundleName, string pAssetPath)
	{
		AssetKey lAssetKey = AssetManager.get.CreateAssetKey(pAssetBundleName, pAssetPath);
		TextAsset lTextAsset = lAssetKey == null ? null : AssetManager.get.Load<TextAsset>(lAssetKey);
		return lTextAsset == null ? string.Empty : lTextAsset.text;
	}
}

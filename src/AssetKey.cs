/// <summary>
/// Asset key
/// </summary>
public class AssetKey
{
    #region instance data
    /// <summary>
    /// A negative id means the asset is read from Resources by path alone instead of from a bundle.
    /// </summary>
    internal int mBundleId;             // bundle id

    internal string mAssetPath;         // asset path
    public string aAssetPath            // asset path
    {
        get
        {
            return mAssetPath;
        }
    }
    #endregion


    #region methods
    internal AssetKey(int pBundleId, string pAssetPath)
    {
        mBundleId = pBundleId;
        mAssetPath = pAssetPath;
    }

    public override string ToString()
    {
        return string.Format("AssetKey<BundleId={0} AssetPath={1}>", mBundleId, mAssetPath);
    }
    #endregion


    #region static methods
    /// <summary>
    /// Is valid Asset Key
    /// </summary>
    /// <param name="pAssetKey">Asset Key</param>
    /// <returns>true : valid , false : invalid</returns>
    /// <remarks>Need initiated Asset Key</remarks>
    public static bool IsValid(AssetKey pAssetKey)
    {
        // Only the path decides; the bundle id is not checked.
        if (pAssetKey != null && string.IsNullOrEmpty(pAssetKey.mAssetPath) == false )
        {
            return true;
        }

        return false;
    }
    #endregion
}

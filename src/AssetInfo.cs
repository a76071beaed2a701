using System;
using UnityEngine;

/// <summary>
/// Asset information
/// </summary>
[Serializable]
public class AssetInfo
{
    #region instance data
    public string vAssetPath;           // asset path
    public string vBundleName;          // asset bundle name
    #endregion


    #region methods
    public AssetInfo() { }

    public AssetInfo(string pAssetPath, string pBundleName)
    {
        vAssetPath = pAssetPath;
        vBundleName = pBundleName;
    }

    /// <summary>
    /// Check valid AssetInfo
    /// </summary>
    /// <returns>true : valid, false : invalid</returns>
    public bool CheckValid()
    {
        // Only the path is checked; a null or empty vBundleName still counts as valid.
        if (!string.IsNullOrEmpty(vAssetPath))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Check valid AssetInfo
    /// </summary>
    /// <param name="pAssetInfo">asset info</param>
    /// <returns>true : valid, false : invalid</returns>
    public static bool CheckValid(AssetInfo pAssetInfo)
    {
        // Same rule as the instance check, and a null info is invalid instead of throwing.
        if (pAssetInfo != null && !string.IsNullOrEmpty(pAssetInfo.vAssetPath))
        {
            return true;
        }

        return false;
    }
    #endregion
}

using System.Collections.Generic;

/// <summary>
/// Asset key table
/// </summary>
public class AssetKeyTable
{
    #region static data
    // csv column
    static readonly string vAssetKeyNameColumnName = "AssetKey";        // asset key
    static readonly string vAssetBundleColumnName = "AssetBundle";      // asset bundle name
    static readonly string vAssetPathColumnName = "AssetPath";          // asset path
    #endregion


    #region instance data
    CSVObject mCSVObject;                                               // for lazy loading

    // map from key to row id
    Dictionary<string, int> mNameToRowDictionary;

    // asset key table;
    AssetKey[] mAssetKeys;
    #endregion


    #region methods
    /// <summary>
    /// Builds only the name-to-row map; keys are made on lookup unless pIsPreLoadAll is set. Rows
    /// without an AssetKey value are skipped, and for a duplicate name the first row wins.
    /// </summary>
    public void Load(
        string pCSVTextAssetBundle
        , string pCSVTablePath
        , bool pIsPreLoadAll
        )
    {
        mCSVObject = new CSVObject();

        string lCSVText = Asset.LoadText(pCSVTextAssetBundle, pCSVTablePath);
        mCSVObject.LoadCSV(lCSVText, 0);

        mNameToRowDictionary = new Dictionary<string, int>();
        int lMessageRowNum = mCSVObject.RowNum;
        for (int iRow = 0; iRow < lMessageRowNum; ++iRow)
        {
            CSVRow lMessageCSVRow = mCSVObject.GetRow(iRow);

            // parsing key
            string lName;
            if (! lMessageCSVRow.TryStringValue(vAssetKeyNameColumnName, out lName, string.Empty) )
            {
                continue;
            }

            // check duplicate key name
            if (mNameToRowDictionary.ContainsKey(lName))
            {
                Logger.LogError(string.Format("AssetKeyTable[{0}] duplicate Name", lName), false);
                continue;
            }

            mNameToRowDictionary.Add(lName, iRow);
        }

        // Sized to all rows, skipped ones included, so a stored row index addresses its slot
        // directly.
        mAssetKeys = new AssetKey[mCSVObject.RowNum];

        // load all resources
        if (pIsPreLoadAll)
        {
            LoadAllAssetKey();
        }
    }

    /// <summary>
    /// Load all asset keys
    /// </summary>
    public void LoadAllAssetKey()
    {
        // Makes a key for every row, including rows skipped or duplicated in the name map, then
        // drops the CSV; a second call returns early.
        Logger.LogWarning("LoadAllAssetKey() is called - " + this, false);

        if (mCSVObject == null)
        {
            return;
        }

        // load all asset keys
        for (int iRow = 0, lRowNum = mCSVObject.RowNum; iRow < lRowNum; ++iRow)
        
            if (mAssetKeys[iRow] == null)
            {
                mAssetKeys[iRow] = _LoadAssetKey(mCSVObject.GetRow(iRow), iRow);
            }
        

        // clean
        mCSVObject.UnloadCSV();
        // From here on FindAssetKey can no longer read rows, so it depends on the slots filled
        // above.
        mCSVObject = null;
    }

    /// <summary>
    /// Find asset key
    /// </summary>
    /// <param name="pAssetKeyName">asset key name</param>
    /// <returns>asset key</returns>
    /// <remarks>
    /// only lazy loading supported here.if you need to check fetal-error
    /// then create dummy resource for the destination of the fetal-error
    /// and create an alias for pAssetKeyName with that resource path.
    /// </remarks>
    public AssetKey FindAssetKey(string pAssetKeyName)
    {
        int lRowIdx;
        // Load must have run first. An unknown name logs an error and returns null.
        if (mNameToRowDictionary.TryGetValue(pAssetKeyName, out lRowIdx))
        {
            // A slot whose key could not be made stays null, so that row is parsed again on every
            // lookup.
            if (mAssetKeys[lRowIdx] == null)
            {
                mAssetKeys[lRowIdx] = _LoadAssetKey(mCSVObject.GetRow(lRowIdx), lRowIdx);

                // lazy loading only. if you need to create AssetKey all at once, call the AssetKeyTable.LoadAllAssetKey() method.
            }
            return mAssetKeys[lRowIdx];
        }
        else
        {
            Logger.LogError("can't find asset key name(" + pAssetKeyName + ") - " + this, false);
            return null;
        }
    }

    /// <summary>
    /// Row Info.
    /// </summary>
    string _OnParsingLogPrefix(string pRowInfo)
    {
        return string.Format("AssetKeyTable[{0}]", pRowInfo);
    }

    /// <summary>
    /// Creates asset key
    /// </summary>
    /// <param name="pCSVRow">csv row</param>
    /// <param name="pRowIdx">csv row index</param>
    /// <returns>asset key</returns>
    AssetKey _LoadAssetKey(CSVRow pCSVRow, int pRowIdx)
    {
        // Asset*.cs is a local alias and use it instaed of AssetManager.@get directly if you need faster perfomance.
        AssetKey lResult = AssetManager.@get.CreateAssetKey(
            pCSVRow.GetStringValue(vAssetBundleColumnName),
            pCSVRow.GetStringValue(vAssetPathColumnName)
            );

        // Null when the row's bundle name is not in the loader's bundle table.
        return lResult;
    }
    #endregion
}

/*
 * Loads the bundles listed in vAssetBundleInfos one after another through Unity's cache, stores
 * them in an array indexed by their position in that list, and serves assets from them or from
 * Resources. SetUp must run first: it sizes the bundle array and builds the name-to-index
 * dictionary that callers use to get bundle ids. The Load coroutine starts a separate download
 * coroutine for each bundle. It then polls the shared mIsDownloading flag until it clears before
 * moving on, and reports progress through a delegate. OnDestroy unloads whichever bundles were
 * loaded.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Asset bundle loader
/// <remarks>
/// Loading multiple asset bundle sequencially using the LoadFromCacheOrDownload.
/// Using StartCoroutine to parallel downloading the asset bundles is discouraged
/// by the Unity official document.
/// <paramref name="https://docs.unity3d.com/Manual/BestPracticeUnderstandingPerformanceInUnity6-2.html"/>
/// </remarks>
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{
    #region instance
    #region asset bundle infos
    /// <summary>
    /// Asset bundle infos
    /// </summary>
    [System.Serializable]
    public class AssetBundleInfo
    {
        public string vName;
        public string vProjectFolder;
        public string vAssetFileExtension;
        public string vUrl;
        public int vVersion;

        public override string ToString()
        {
            return string.Format("AssetBundle<Name={0} Url={1} vVersion={2}>"
                , vName, vUrl, vVersion);
        }

        /// <summary>
        /// Plain concatenation with no separator added: folder "Assets/Data/", path "ui/icon" and
        /// extension ".png" give "Assets/Data/ui/icon.png".
        /// </summary>
        public string GetAssetEditorPath(string pAssetPath)
        {
            string lResultString = vProjectFolder + pAssetPath + vAssetFileExtension;
            return lResultString;
        }
    }
    #endregion

    /// <summary>
    /// Array order defines the bundle ids: index i here is both the value stored in the name
    /// dictionary and the slot used in mAssetBundles.
    /// </summary>
    public AssetBundleInfo[] vAssetBundleInfos;

    // active asset bundles
    private AssetBundle[] mAssetBundles = null;
    // bundle table
    private Dictionary<string, int> mAssetBundleIdDictionary;
    public Dictionary<string, int> aAssetBundleIdDictionary { get { return mAssetBundleIdDictionary; } }

    // resource mode flag
    private bool mIsResourceMode = false;
    public bool aIsResourceMode { get { return mIsResourceMode; } set { mIsResourceMode = value; } }


    // downloading flag
    private bool mIsDownloading = false;

    // options
    private bool mIsForceBundleLoading = false;

    // current download www
    private WWW mCurrentWWW = null;
    #endregion


    #region monobehaviour methods
    void OnDestroy()
    {
        // SetUp was never called, so there is nothing to unload.
        if (mAssetBundles == null)
        {
            return;
        }

        for (int i = 0; i < mAssetBundles.Length; ++i)
        {
            if (mAssetBundles[i] != null)
            {
                // Unload(false) releases the bundle but leaves assets already loaded from it
                // alive.
                mAssetBundles[i].Unload(false);
                mAssetBundles[i] = null;
            }
        }
    }
    #endregion


    #region instance methods
    public void SetUp(bool pIsResourceMode)
    {
        // already called
        if (mAssetBundles != null)
        {
            return;
        }

        // Slots line up with vAssetBundleInfos and stay null until that bundle's download
        // finishes.
        mAssetBundles = new AssetBundle[vAssetBundleInfos.Length];

        // setting assetbundle map
        mAssetBundleIdDictionary = new Dictionary<string, int>();
        for (int i = 0; i < vAssetBundleInfos.Length; ++i)
        {
            // Dictionary.Add throws on a repeated key, so every vName must be unique.
            mAssetBundleIdDictionary.Add(vAssetBundleInfos[i].vName, i);
        }
        mIsResourceMode = pIsResourceMode;

        mIsDownloading = false;
    }

    public IEnumerator Load(string pFileServerUrl
        , OnLoadingDelegate pOnLoadingDelegate
        , bool pIsForceBundleLoading, bool pIsCleanCache
        )
    {
        if (pOnLoadingDelegate != null)
        {
            // The first progress report is bundle 1 of N with no WWW, sent before any waiting.
            pOnLoadingDelegate(this, 1, vAssetBundleInfos.Length, null);
        }

        for (int iBundle = 0; iBundle < vAssetBundleInfos.Length; ++iBundle)
        {
            AssetBundleInfo lAssetBundleInfo = vAssetBundleInfos[iBundle];

            // The cache must be ready before LoadFromCacheOrDownload is called, so this is checked
            // again for each bundle.
            while (!Caching.ready)
            {
                yield return null;
            }

            mIsForceBundleLoading = pIsForceBundleLoading;

            // create a download url.
            string lServerUrl = pFileServerUrl;
            string lDownloadUrl = lServerUrl + lAssetBundleInfo.vUrl;

            // cache clean option
            if (pIsCleanCache)
            {
                // Because this sits inside the loop, with the option set the cache is cleared
                // again before every bundle.
                Caching.ClearCache();
            }
            // StartCoroutine runs the download coroutine up to its first yield at once, so
            // mIsDownloading is already true when the loop below first checks it.
            StartCoroutine(_LoadFromCacheOrDownload(iBundle, lDownloadUrl, lAssetBundleInfo.vVersion));

            // The do-while reports at least once per bundle, using 1-based positions: the second
            // of three bundles is reported as 2 of 3.
            do
            {
                if (pOnLoadingDelegate != null)
                {
                    pOnLoadingDelegate(this, iBundle + 1, vAssetBundleInfos.Length, mCurrentWWW);
                }
                yield return null;
            }
            while (mIsDownloading);
        }
    }

    /// <summary>
    /// The id chooses the source. A non-negative id outside resource mode reads the loaded bundle.
    /// A non-negative id in resource mode reads Resources under the bundle's name, so bundle "ui"
    /// and path "icon" give "ui/icon". A negative id reads Resources with the path unchanged.
    /// </summary>
    public T_Object Load<T_Object>(int pBundleId, string pAssetPath) where T_Object : UnityEngine.Object
    {
        T_Object lResultObject;

        if (!mIsResourceMode && pBundleId >= 0)
        {
            // Requires that this bundle's download has finished, since its slot stays null until
            // then.
            lResultObject = mAssetBundles[pBundleId].LoadAsset(pAssetPath, typeof(T_Object)) as T_Object;
        }
        else if (pBundleId >= 0)
        {
            lResultObject = Resources.Load(vAssetBundleInfos[pBundleId].vName + "/" + pAssetPath, typeof(T_Object)) as T_Object;
        }
        else
        {
            lResultObject = Resources.Load(pAssetPath, typeof(T_Object)) as T_Object;
        }

        return lResultObject;
    }
    #endregion


    #region local methods
    /// <summary>
    /// Downloads or fetches one bundle from the cache into its slot, using mIsDownloading and
    /// mCurrentWWW to tell the Load loop what is in flight.
    /// </summary>
    IEnumerator _LoadFromCacheOrDownload(int pBundleId, string pDownloadUrl, int pVersion)
    {
        mIsDownloading = true;

        using (WWW www =
             WWW.LoadFromCacheOrDownload(pDownloadUrl, pVersion)
            )
        {
            mCurrentWWW = www;
            // Suspends until the WWW finishes, either from the cache or from the network.
            yield return www;
            if (www.error != null)
            {
                mCurrentWWW = null;
                // The flags are reset before throwing so that Load's polling loop ends and moves
                // on; this bundle's slot stays null.
                mIsDownloading = false;
                throw new Exception("WWW download had an error:" + www.error);
            }
            mAssetBundles[pBundleId] = www.assetBundle;
            mCurrentWWW = null;
            www.Dispose();
        }

        mIsDownloading = false;
    }
    #endregion


    #region delegates
    /// <summary>
    /// pCurrentBundleId is the 1-based position of the bundle, pMaxBundleId is the total count, and
    /// pDownloadWWW is null when no request is in flight.
    /// </summary>
    public delegate void OnLoadingDelegate(
        AssetBundleLoader pAssetBundleLoader, int pCurrentBundleId, int pMaxBundleId, WWW pDownloadWWW);
    #endregion
}

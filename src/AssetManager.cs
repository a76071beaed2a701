/*
 * Singleton component that chooses a file server URL, drives the bundle loader, turns bundle-name
 * and path pairs into AssetKeys, and loads or instantiates assets by key. The instance is reached
 * through @get, which builds it from a configured prefab path if none exists. Awake and OnCreate
 * register the first instance, keep it across scenes and destroy later duplicates. OnCreate also
 * calls SetUp on the loader, which CreateAssetKey depends on. LoadAssetBundles clears the cache
 * when the stored version differs, then downloads unless resource mode is on. The load and
 * instantiate methods log an error and return null or default when loading or casting fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetManager : MonoBehaviour
{
    public static readonly string cPrefabPathCongfigName = "AssetManagerPath";
    public static readonly string cCacheVersionKey = "vCacheVersion";

    public AssetBundleLoader vAssetBundleLoader;
    public FileServerType vFileServerType;

    /// <summary>
    /// Used as the prefix; each bundle's vUrl is appended to it.
    /// </summary>
    public string vFtpFileServerUrl = "http://files.example/app/AssetBundles0/";
    public string vFtpFileServerUrl_test = "http://files.example/app/AssetBundles0_test/";

    public string vLocalFileServerUrl = "/../AssetBundles/";
    public string vLocalFileServerUrl_test = "/../AssetBundles_test/";


    public bool vIsForceBundleLoading = false;
    /// <summary>
    /// Compared with the version stored in PlayerPrefs; raising it causes one cache clear on the
    /// next LoadAssetBundles.
    /// </summary>
    public int vCacheVersion = 1;
    // clear bundle cache
    public bool vIsCleanCache = false;

    // resource mode flag
    public bool vIsResourceMode = false;




    #region singleton
    static AssetManager sInstance;
    /// <summary>
    /// Creates the singleton on first access, so reading this never returns null unless creation
    /// itself fails.
    /// </summary>
    public static AssetManager @get
    {
        get
        {
            if (sInstance == null)
            {
                CreateSingletonObject();
            }

            return sInstance;
        }
    }

    public static bool valid
    {
        get { return sInstance != null; }
    }

    void Awake()
    {
        if (vAssetBundleLoader == null)
        {
            Logger.LogError("vAssetBundleLoader is empty. - " + this, false);
        }

        // The first instance to wake registers itself; any other instance destroys its own game
        // object, so only one survives.
        if (sInstance == null)
        {
            OnCreate();
        }
        else
        {
            if (sInstance != this)
            {
                DestroyObject(gameObject);
                return;
            }
        }
    }

    #endregion




    void OnCreate()
    {
        sInstance = this;

        // must be called at runtime only
        if (Application.isPlaying)
        {
            // Keeps the manager, and the bundles its loader holds, alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            //なんかおかしいから。消しといたほうがええよ。
            Logger.LogWarning("suspicious singleton - " + this, false);
            DestroyImmediate(gameObject);
            return;
        }

        // Builds the bundle-name table that CreateAssetKey and every load method depend on.
        vAssetBundleLoader.SetUp(vIsResourceMode);
    }

    public static void CreateSingletonObject()
    {
        if (sInstance != null)
        {
            return;
        }

        sInstance = ObjectUtil.CreateSingletonComponentObject<AssetManager>(Config.@get.GetStringValue(AssetManager.cPrefabPathCongfigName), false);

        // Outside play mode OnCreate is invoked here directly; it then logs a warning and destroys
        // the object.
        if (!Application.isPlaying)
        {
            sInstance.OnCreate();
        }
    }

    public IEnumerator LoadAssetBundles(AssetBundleLoader.OnLoadingDelegate pOnLoadingDelegate)
    {
        string lFileServerUrl;
        switch (vFileServerType)
        {
            case FileServerType.Ftp:
                lFileServerUrl = vFtpFileServerUrl;
                break;

            case FileServerType.Ftp_test:
                lFileServerUrl = vFtpFileServerUrl_test;
                break;

            case FileServerType.Local:
                lFileServerUrl = "file://" + Application.dataPath + vLocalFileServerUrl;
                break;

            case FileServerType.Local_test:
                lFileServerUrl = "file://" + Application.dataPath + vLocalFileServerUrl_test;
                break;

            default:
                // An unknown server type ends the coroutine without loading anything.
                yield break;
        }

        // The PlayerPrefs key is the literal string shown. With the default vCacheVersion of 1, a
        // first run reads 0 and clears the cache once.
        int lCacheVersion = PlayerPrefs.GetInt("cCacheVersionKey", 0);
        if (lCacheVersion != vCacheVersion)
        {
            Caching.ClearCache();
            PlayerPrefs.SetInt("cCacheVersionKey", vCacheVersion);
        }

        // not load assetbundle if resource mode enabled
        if (!vIsResourceMode)
        {
            // Waits until every bundle has been handled before this coroutine finishes.
            yield return StartCoroutine(
                vAssetBundleLoader.Load(lFileServerUrl
                    , pOnLoadingDelegate
                    , vIsForceBundleLoading
                    , vIsCleanCache
                    )
                );
        }
    }

    public AssetKey CreateAssetKey(string pAssetBundleName, string pAssetPath)
    {
        int lBundleId;
        // The dictionary is built by the loader's SetUp. An unknown bundle name is logged and
        // gives a null key, which callers must check.
        if (!vAssetBundleLoader.aAssetBundleIdDictionary.TryGetValue(pAssetBundleName, out lBundleId))
        {
            Logger.LogError("invalid asset bundle name:'" + pAssetBundleName + "' for '" + pAssetPath + "'");
            return null;
        }

        AssetKey lAssetKey = new AssetKey(lBundleId, pAssetPath);
        return lAssetKey;
    }

    public AssetKey CreateAssetKey(AssetInfo pAssetInfo)
    {
        return CreateAssetKey(pAssetInfo.vBundleName, pAssetInfo.vAssetPath);
    }

    public T_Object Load<T_Object>(AssetKey pAssetKey) where T_Object : UnityEngine.Object
    {
        T_Object lObject = vAssetBundleLoader.Load<T_Object>(pAssetKey.mBundleId, pAssetKey.mAssetPath);
        if (lObject == null)
        {
            Logger.LogError("can't load asset " + pAssetKey + " at " + _GetBundleName(pAssetKey));
            return default(T_Object);
        }

        return lObject;
    }

    public string LoadText(AssetKey pAssetKey)
    {
        if (pAssetKey.mBundleId < 0)
        {
            // A negative id means Resources, so the text is read from a TextAsset. Otherwise the
            // bundle's vName is passed with the path to Asset.LoadText.
            TextAsset lTextAsset = vAssetBundleLoader.Load<TextAsset>(pAssetKey.mBundleId, pAssetKey.mAssetPath);
            return lTextAsset != null ? lTextAsset.text : null;
        }
        return Asset.LoadText(vAssetBundleLoader.vAssetBundleInfos[pAssetKey.mBundleId].vName, pAssetKey.mAssetPath);
    }

    public T_Object InstantiateObject<T_Object>(AssetKey pAssetKey) where T_Object : UnityEngine.Object
    {
        // The asset is loaded as a plain Object and only the clone is cast, so a type mismatch
        // fails at the instantiate step, not at the load.
        UnityEngine.Object lAssetObject = vAssetBundleLoader.Load<Object>(pAssetKey.mBundleId, pAssetKey.mAssetPath);
        if (lAssetObject == null)
        {
            Logger.LogError("can't load asset " + pAssetKey + " at " + _GetBundleName(pAssetKey));
            return default(T_Object);
        }

        T_Object lGameObjectAsT_Object = Instantiate(lAssetObject) as T_Object;
        if (lGameObjectAsT_Object == null)
        {
            Logger.LogError(string.Format("can't instantiate asset {0} as {1} at {2}", pAssetKey, typeof(T_Object).Name, _GetBundleName(pAssetKey)));
            return default(T_Object);

        }

        return lGameObjectAsT_Object;
    }

    public T_Component InstantiateComponentObject<T_Component>(AssetKey pAssetKey) where T_Component : Component
    {
        UnityEngine.Object lAssetObject = vAssetBundleLoader.Load<UnityEngine.Object>(pAssetKey.mBundleId, pAssetKey.mAssetPath);
        if (lAssetObject == null)
        {
            Logger.LogError("can't load asset " + pAssetKey + " at " + _GetBundleName(pAssetKey));
            return default(T_Component);
        }

        // The clone must be a GameObject so that GetComponent can be called on it.
        GameObject lGameObject = Instantiate(lAssetObject) as GameObject;
        if (lGameObject == null)
        {
            Logger.LogError(string.Format("can't instantiate asset {0} as {1} at {2}"
                , pAssetKey, typeof(GameObject).Name, _GetBundleName(pAssetKey)));
            return default(T_Component);

        }

        // GetComponent looks only on the root object of the clone.
        T_Component lComponent = lGameObject.GetComponent<T_Component>();
        if (lComponent == null)
        {
            Logger.LogError(string.Format("can't find component {0} in asset object {1} at {2}"
                , typeof(T_Component).Name, pAssetKey, _GetBundleName(pAssetKey)));
            return default(T_Component);
        }

        return lComponent;
    }

    public Transform InstantiateChildObject(AssetKey pAssetKey, Transform pParent)
    {
        GameObject lAssetObject = vAssetBundleLoader.Load<GameObject>(pAssetKey.mBundleId, pAssetKey.mAssetPath);

        if (lAssetObject == null)
        {
            Logger.LogError("can't load asset " + pAssetKey + " at " + _GetBundleName(pAssetKey));
            return null;
        }

        GameObject lGameObject = Instantiate(lAssetObject);

        if (lGameObject == null)
        {
            Logger.LogError(string.Format("can't instantiate asset {0} as {1} at {2}"
                , pAssetKey, typeof(GameObject).Name, _GetBundleName(pAssetKey)));
            return null;

        }

        Transform lTransform = lGameObject.transform;
        // SetParent keeps the world position; overwriting localPosition with the prefab's own
        // local position then places the clone at the prefab's offset under pParent.
        lTransform.SetParent(pParent);
        lTransform.localPosition = lAssetObject.transform.localPosition;
        return lTransform;
    }

    /// <summary>
    /// Gives a readable bundle description for log messages, with "'Resources'" used for negative
    /// ids.
    /// </summary>
    private string _GetBundleName(AssetKey pAssetKey)
    {
        if (pAssetKey.mBundleId >= 0)
        {
            return vAssetBundleLoader.vAssetBundleInfos[pAssetKey.mBundleId].ToString();
        }
        else
        {
            return "'Resources'";
        }
    }

    /// <summary>
    /// Selects which URL field LoadAssetBundles uses.
    /// </summary>
    public enum FileServerType
    {
        Ftp,
        Ftp_test,
        Local,
        Local_test,
    }
}

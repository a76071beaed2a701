/*
 * Helpers that load, clone, find and reparent GameObjects. CreateSingletonComponentObject finds or
 * creates a persistent root and looks among its direct children via FindChild for the component.
 * Otherwise it clones a prefab through ResourceUtil, parents the clone under the root and names it
 * via GetSingletonName. The other methods clone under parents with reset or kept local transforms,
 * or walk hierarchies for layers, scales or path names.
 */
using UnityEngine;

public class ObjectUtil
{
    public static readonly string cSingletonRootObjectName = "_Singletons";

    public static T_Component CreateSingletonComponentObject<T_Component>(string pPrefabPath, bool pIsChildOfSingletonRoot) where T_Component : Component
    {
        T_Component lComponent = null;
        GameObject lSingletonRootObject = null;

        // Without the root nothing is searched, and each call clones anew.
        if(pIsChildOfSingletonRoot == true)
        {
            lSingletonRootObject = GameObject.Find(cSingletonRootObjectName);
            if (lSingletonRootObject == null)
            {
                lSingletonRootObject = new GameObject("_Singletons");
                // Keeps the root, and the singletons later parented under it, alive across scene
                // loads.
                GameObject.DontDestroyOnLoad(lSingletonRootObject);
            }
            else
            {
                // Searches only direct children and returns the first one holding the component.
                lComponent = ObjectUtil.FindChild<T_Component>(lSingletonRootObject.transform, false);
            }
        }

        if (lComponent == null)
        {
            lComponent = ResourceUtil.InstantiateComponentObject<T_Component>(pPrefabPath);
            if (pIsChildOfSingletonRoot == true)
            {
                lComponent.transform.parent = lSingletonRootObject.transform;
            }
            lComponent.gameObject.name = GetSingletonName<T_Component>();
        }

        return lComponent;
    }

    public static string GetSingletonName<T_Component>() where T_Component : Component
    {
        // Uses the namespace-qualified type name, so a component Foo in namespace Bar is named
        // "Bar.Foo".
        return typeof(T_Component).ToString();
    }

    public static T_Component InstantiateComponentObject<T_Component>(string lPrefabPath) where T_Component : Component
    {
        GameObject lPrefab = Resources.Load(lPrefabPath) as GameObject;
        if (lPrefab == null)
        {
            // Only a missing prefab is logged; a prefab without the component returns null
            // silently.
            Logger.LogError("Cannot Load Prefab " + lPrefabPath);
            return null;
        }

        GameObject lGameobject = (GameObject)MonoBehaviour.Instantiate(lPrefab);
        T_Component lComponent = lGameobject.GetComponent<T_Component>();
        return lComponent;
    }

    public static T_Component InstantiateComponentObject<T_Component>(T_Component pPrefab) where T_Component : Component
    {
        // Clones the prefab's whole GameObject with its children and returns the matching
        // component on the clone.
        GameObject lGameobject = (GameObject)MonoBehaviour.Instantiate(pPrefab.gameObject);
        T_Component lComponent = lGameobject.GetComponent<T_Component>();
        return lComponent;
    }

    public static T_Component InstantiateComponentObject<T_Component>(T_Component pPrefab, Transform pParentTransform) where T_Component : Component
    {
        GameObject lGameobject = (GameObject)MonoBehaviour.Instantiate(pPrefab.gameObject);
        T_Component lComponent = lGameobject.GetComponent<T_Component>();

        // SetParent keeps the world pose, so the local reset afterward places the clone at the
        // parent's origin, unrotated, at unit scale.
        lComponent.transform.SetParent(pParentTransform);
        lComponent.transform.localPosition = Vector3.zero;
        lComponent.transform.localRotation = Quaternion.Euler(Vector3.zero);
        lComponent.transform.localScale = Vector3.one;

        return lComponent;
    }

    public static T_Component FindOrInstantiateComponentObject<T_Component>(string pGameObjectPath, T_Component pPrefab) where T_Component : Component
    {
        T_Component lComponent = null;
        {
            // Find matches only active objects; one lacking the component is logged, and a prefab
            // clone is made instead, unparented.
            GameObject lGameObject = GameObject.Find(pGameObjectPath);
            if (lGameObject != null)
            {
                lComponent = lGameObject.GetComponent<T_Component>();
                if (lComponent == null)
                {
                    Logger.LogError(string.Format("can't find component {0} in the scene object \"{1}\"", typeof(T_Component).Name, pGameObjectPath));
                }
            }
        }

        if (lComponent == null)
        {
            // Instantiate
            GameObject lGameobject = MonoBehaviour.Instantiate(pPrefab.gameObject) as GameObject;
            lComponent = lGameobject.GetComponent<T_Component>();
        }
        return lComponent;
    }

    public static T_Component FindChild<T_Component>(Transform pTransform, bool pIsRecursive) where T_Component : Component
    {
        // Depth-first, each child and then its subtree are checked before the next sibling;
        // pTransform itself is skipped. If child A lacks the component but A's child A1 has it,
        // and sibling B has it, recursive returns A1's and non-recursive returns B's.
        foreach (Transform childTransform in pTransform)
        {
            T_Component lComponent = childTransform.gameObject.GetComponent<T_Component>();
            if (lComponent != null)
            {
                return lComponent;
            }
            else if (pIsRecursive == true)
            {
                lComponent = ObjectUtil.FindChild<T_Component>(childTransform, true);
                if (lComponent != null)
                {
                    return lComponent;
                }
            }
        }

        return null;
    }

    public static void ChangeLayersRecursively(Transform pTransform, int pLayer)
    {
        // Sets the layer pre-order on this object and every descendant, inactive ones included.
        pTransform.gameObject.layer = pLayer;
        foreach (Transform childTransform in pTransform)
        {
            ChangeLayersRecursively(childTransform, pLayer);
        }

    }

    public static Vector3 GetGlobalScale(Transform pTransform)
    {
        Vector3 lGlobalScale = pTransform.localScale;
        Transform lParentTransform = pTransform.parent;

        // Multiplies local scales axis by axis up to the root, ignoring rotations; a local 2 under
        // parents of 0.5 and 3 gives 3.
        while (lParentTransform != null)
        {
            lGlobalScale.x *= lParentTransform.localScale.x;
            lGlobalScale.y *= lParentTransform.localScale.y;
            lGlobalScale.z *= lParentTransform.localScale.z;
            lParentTransform = lParentTransform.parent;
        }

        return lGlobalScale;
    }

    public static string GetObjectPathName(Transform pTransform)
    {
        // Joins names from the object up to the root with "@", so Hand under Arm under Body gives
        // "Hand@Arm@Body".
        if (pTransform.parent != null)
        {
            return pTransform.gameObject.name + "@" + GetObjectPathName(pTransform.parent);
        }
        else
        {
            return pTransform.gameObject.name;
        }
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = MonoBehaviour.Instantiate(prefab) as GameObject;
        // With a null parent, the clone is returned unparented with its prefab transform
        // unchanged.
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        return go;
    }

    /// <summary>
    /// Attach the prefab directly, maintain the prefab transform.
    /// </summary>
    public static GameObject AddChildMaintainLocalTran(Transform parent, GameObject prefab)
    {
        GameObject go = MonoBehaviour.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent);
            // Copies the prefab's stored local values after SetParent, so the clone's offset from
            // its new parent matches them.
            t.localPosition = prefab.transform.localPosition;
            t.localRotation = prefab.transform.localRotation;
            t.localScale = prefab.transform.localScale;
        }
        return go;
    }

    public static void SetParentCanvasRoot(GameObject pTarget)
    {
        // When no active object is named CanvasTransRoot, the target is left where it is.
        GameObject pCanvasRoot = GameObject.Find("CanvasTransRoot");

        if (pCanvasRoot != null)
        {
            // SetParent keeps the world pose and rewrites the local values, so they are saved
            // first and restored to keep the same local offset under the canvas root.
            Vector3 pPos = pTarget.transform.localPosition;
            Quaternion pRot = pTarget.transform.localRotation;
            Vector3 pScale = pTarget.transform.localScale;

            Transform T = pTarget.transform;
            T.SetParent(pCanvasRoot.transform);
            T.localPosition = pPos;
            T.localRotation = pRot;
            T.localScale = pScale;
        }
    }
}

/*
 * Wraps Resources.Load and Instantiate so that each failing stage is logged through
 * Logger.LogError and turned into a null return. Load fetches an asset and casts it to the asked
 * type, and LoadString builds on it for text. The InstantiateObject and InstantiateComponentObject
 * overloads load or take a prefab and clone it, optionally at a world pose or under a parent. They
 * then cast the clone or fetch a component from it, checking each stage in order.
 */
using UnityEngine;


public class ResourceUtil
{
    public static string LoadString(string pStringPath)
    {
        TextAsset lText = Load<TextAsset>(pStringPath);
        if (lText != null)
        {
            return lText.text;
        }
        else
        {
            // Load has already logged the failure; callers get the same empty string for a missing
            // asset as for an empty text file.
            return string.Empty;
        }
    }

    public static T_Object Load<T_Object>(string pResourcePath) where T_Object : Object 
    {
        // Loads untyped and then casts, so a missing path and a wrong asset type get separate
        // messages.
        Object resource = Resources.Load(pResourcePath);
        if (resource == null)
        {
            Logger.LogError("can't load resource \"" + pResourcePath + "\"");
            return null;
        }

        // The as cast gives null instead of throwing when the asset is of another type.
        T_Object lObj = resource as T_Object;
        if (lObj == null)
        {
            Logger.LogError(string.Format("can't load resource \"{0}\" as {1}", pResourcePath, typeof(T_Object).Name));
            return null;
        }

        return lObj;
    }

    public static T_Object InstantiateObject<T_Object>(string pPrefabPath) where T_Object : Object
    {
        Object lPrefab = Resources.Load(pPrefabPath);
        if (lPrefab == null)
        {
            Logger.LogError("can't load resource \"" + pPrefabPath + "\"");
            return null;
        }

        // The clone has the loaded asset's type, a GameObject for a prefab, so asking for a type
        // the asset isn't, such as Transform, yields null here.
        T_Object lObject = GameObject.Instantiate(lPrefab) as T_Object;
        if (lObject == null)
        {
            Logger.LogError(string.Format("can't instantiate resource \"{0}\" as {1}", pPrefabPath, typeof(T_Object).Name));
            return null;
        }

        return lObject;
    }

    public static T_Object InstantiateObject<T_Object>(string pPrefabPath, Vector3 position, Quaternion rotation) where T_Object : Object
    {
        Object lPrefab = Resources.Load(pPrefabPath);
        if (lPrefab == null)
        {
            Logger.LogError("can't load resource \"" + pPrefabPath + "\"");
            return null;
        }

        // Same as above, but the clone is placed at the given world position and rotation.
        T_Object lObject = GameObject.Instantiate(lPrefab, position, rotation) as T_Object;
        if (lObject == null)
        {
            Logger.LogError(string.Format("can't instantiate resource \"{0}\" as {1}", pPrefabPath, typeof(T_Object).Name));
            return null;
        }

        return lObject;
    }

    public static T_Component InstantiateComponentObject<T_Component>(string pPrefabPath) where T_Component : Component
    {
        Object lPrefab = Resources.Load(pPrefabPath);
        if (lPrefab == null)
        {
            Logger.LogError("can't load resource \"" + pPrefabPath + "\"");
            return null;
        }

        // Non-GameObject resources such as a texture fail this cast; GetComponent below searches
        // only the clone's root object.
        GameObject lObject = GameObject.Instantiate(lPrefab) as GameObject;
        if (lObject == null)
        {
            Logger.LogError("can't instantiate resource object \"" + pPrefabPath + "\"");
            return null;
        }

        T_Component lComponet = lObject.GetComponent<T_Component>();
        if (lComponet == null)
        {
            Logger.LogError(string.Format("can't find component {0} in resource object \"{1}\"", typeof(T_Component).Name, pPrefabPath));
            return null;
        }

        return lComponet;
    }

    public static T_Component InstantiateComponentObject<T_Component>(string pPrefabPath, Transform pParent) where T_Component : Component
    {
        // Repeats the load, clone and component checks of the overload above before any parenting.
        Object lPrefab = Resources.Load(pPrefabPath);
        if (lPrefab == null)
        {
            Logger.LogError("can't load resource \"" + pPrefabPath + "\"");
            return null;
        }

        GameObject lObject = GameObject.Instantiate(lPrefab) as GameObject;
        if (lObject == null)
        {
            Logger.LogError("can't instantiate resource object \"" + pPrefabPath + "\"");
            return null;
        }

        T_Component lComponet = lObject.GetComponent<T_Component>();
        if (lComponet == null)
        {
            Logger.LogError(string.Format("can't find component {0} in resource object \"{1}\"", typeof(T_Component).Name, pPrefabPath));
            return null;
        }

        // A null parent is rejected with a logged error and a null result.
        if (pParent == null)
        {
            Logger.LogError("InstantiateComponentObject parent is null!");
            return null;
        }
        // SetParent keeps the world pose, so the local values are reset afterward to seat the
        // component at the parent's origin, unrotated, at unit scale.
        lComponet.transform.SetParent(pParent);
        lComponet.transform.localPosition = Vector3.zero;
        lComponet.transform.localRotation = Quaternion.Euler(Vector3.zero);
        lComponet.transform.localScale = Vector3.one;

        return lComponet;
    }

    public static T_Component InstantiateComponentObject<T_Component>(string pPrefabPath, Vector3 position, Quaternion rotation) where T_Component : Component
    {
        Object lPrefab = Resources.Load(pPrefabPath);
        if (lPrefab == null)
        {
            Logger.LogError("can't load resource \"" + pPrefabPath + "\"");
            return null;
        }

        // The world pose is given at clone time, and the result is not parented.
        GameObject lObject = GameObject.Instantiate(lPrefab, position, rotation) as GameObject;
        if (lObject == null)
        {
            Logger.LogError("can't instantiate resource object \"" + pPrefabPath + "\"");
            return null;
        }

        // The cast failure is checked before the component lookup, so each message names the stage
        // that failed.
        T_Component lComponet = lObject.GetComponent<T_Component>();
        if (lComponet == null)
        {
            Logger.LogError(string.Format("can't find component {0} in resource object \"{1}\"", typeof(T_Component).Name, pPrefabPath));
            return null;
        }

        return lComponet;
    }

    public static T_Component InstantiateComponentObject<T_Component>(T_Component pComponent) where T_Component : Component
    {
        // Clones the component's whole GameObject, children and other components included, and
        // returns the matching component on the clone.
        GameObject lObject = GameObject.Instantiate(pComponent.gameObject) as GameObject;
        if (lObject == null)
        {
            // pComponent's ToString, giving its object name and type, goes into the message.
            Logger.LogError("can't instantiate resource object \"" + pComponent + "\"");
            return null;
        }

        T_Component lComponet = lObject.GetComponent<T_Component>();
        if (lComponet == null)
        {
            Logger.LogError(string.Format("can't find component {0} in resource object \"{1}\"", typeof(T_Component).Name, pComponent));
            return null;
        }

        return lComponet;
    }

    public static T_Component InstantiateComponentObject<T_Component>(T_Component pComponent, Vector3 position, Quaternion rotation) where T_Component : Component
    {
        // Clones the component's GameObject at the given world position and rotation.
        GameObject lObject = GameObject.Instantiate(pComponent.gameObject, position, rotation) as GameObject;
        if (lObject == null)
        {
            Logger.LogError("can't instantiate resource object \"" + pComponent + "\"");
            return null;
        }

        T_Component lComponet = lObject.GetComponent<T_Component>();
        if (lComponet == null)
        {
            Logger.LogError(string.Format("can't find component {0} in resource object \"{1}\"", typeof(T_Component).Name, pComponent));
            return null;
        }

        return lComponet;
    }
}

/*
 * Spawns an FxObject through the asset manager, places and rotates it, wires its message object
 * and callbacks, then activates it; the AssetInfo overload first resolves a key.
 */
using UnityEngine;

/// <summary>
/// FxObjectUtil
/// </summary>
public class FxObjectUtil
{
    public static FxObject CreateFxObject(AssetKey pFxAssetKey, Vector3 pPosition, Quaternion pRotation, GameObject pMessageObject, FxObject.OnFxEventDelegate pOnFxEventDelegate, FxObject.OnFxUpdateDelegate pOnFxUpdateDelegate, FxObject.OnFxEndDelegate pOnFxEndDelegate)
    {
        var fxObject = AssetManager.@get.InstantiateComponentObject<FxObject>(pFxAssetKey);
        fxObject.transform.position = pPosition;
        fxObject.transform.rotation = pRotation;
        fxObject.vMessageObject = pMessageObject;
        fxObject.aOnFxEvent = pOnFxEventDelegate;
        fxObject.aOnFxUpdate = pOnFxUpdateDelegate;
        fxObject.aOnFxEnd = pOnFxEndDelegate;
        // Activation follows the callback assignments because FxObject's Start and OnEnable start
        // coroutines only for callbacks already set.
        fxObject.gameObject.SetActive(true);
        return fxObject;
    }

    public static FxObject CreateFxObject(AssetInfo pFxAssetInfo, Vector3 pPosition, Quaternion pRotation, GameObject pMessageObject, FxObject.OnFxEventDelegate pOnFxEventDelegate, FxObject.OnFxUpdateDelegate pOnFxUpdateDelegate, FxObject.OnFxEndDelegate pOnFxEndDelegate)
    {
        var assetKey = AssetManager.@get.CreateAssetKey(pFxAssetInfo);
        // An unresolvable asset is logged and yields null, so callers must check the result.
        if (!AssetKey.IsValid(assetKey))
        {
            Logger.LogError("invalid asset key '" + assetKey);
            return null;
        }

        return CreateFxObject(assetKey, pPosition, pRotation, pMessageObject, pOnFxEventDelegate, pOnFxUpdateDelegate, pOnFxEndDelegate);
    }
}

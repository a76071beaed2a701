/*
 * Spawns, pools and drives stage effects. Allocation pops an instance from a stack keyed by asset
 * path, or instantiates one and calls OnNewFx. Placement then registers it in a linked update list
 * only if it needs per-frame work. DestroyFx unlinks an effect, pushes it onto its stack and
 * deactivates it. LateUpdate ages timed effects, applies camera offset and rotation, and after a
 * set number of frames releases preloaded instances into the pool. mIsPreLoading is set by
 * ValidateFxAssetKey around CreateFx so that _AllocateFx keeps those instances hidden.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stage에서 발생하는 effect만을 관리함. ( UI는 포함하지 않음 )
/// </summary>
public class StageFxManager : MonoBehaviour
{
    public Stage vStage;
    public StageView aView { get; private set; }

    public Transform vGlobalFxRoot; //VFX의 VfxTransform은 이것의 Child로 바뀜.
    public Transform vPreLoadingFxRoot;

    public AssetKey aTrapAccEffectAssetKey { get; private set; }
    public Material vAccEffectMaterial;

    /// <summary>
    /// Contains only effects that _CreateFx registered; each node is owned by its effect.
    /// </summary>
    LinkedList<StageFx> mUpdateList;

    /// <summary>
    /// A stack for an asset path is created the first time an effect of that path is destroyed.
    /// </summary>
    Dictionary<string, Stack<StageFx>> mPoolingStackDictionary = new Dictionary<string, Stack<StageFx>>();

    /// <summary>
    /// Number of updates preloaded instances are kept before they go to the pool.
    /// </summary>
    public int vPreLoadingFrameCount = 3;
    List<StageFx> mPreLoadingFxList;
    int mPreLoadingFrameIdx;
    bool mIsPreLoading;
    void Awake()
    {
        if (vStage == null)
            Logger.LogError("vStage is empty - " + this);

        if (vPreLoadingFxRoot == null)
            Logger.LogError("vPreLoadingFxRoot is empty - " + this);

        // aView supplies the camera transform used every frame.
        aView = vStage.vView;

        mUpdateList = new LinkedList<StageFx>();

        mPreLoadingFxList = new List<StageFx>();

        mPreLoadingFrameIdx = 0;

        // Preloads the trap effect so that a pooled instance exists before first use.
        aTrapAccEffectAssetKey = ValidateFxAssetKey(new AssetInfo("Fxs/Fx_BlockRectShine", "Prefabs0"), true);
    }

    void LateUpdate()
    {
        UpdateDelta(Time.deltaTime);
    }

    public StageFx CreatePlayerFx(AssetKey pFxAssetKey, StagePlayer pPlayer, int pFxLinkPointIdx)
    {
        //Pooling
        StageFx fx = _AllocateFx(pFxAssetKey, pPlayer);

        //Create VFX Prefab
        Vector3 spawnPosition;
        Transform parentTransform;
        switch (fx.vPlayerLinkType)
        {
            case StageFx.PlayerLinkType.Center:
                spawnPosition = pPlayer.vCenterFxRoot.position;
                parentTransform = fx.vIsPlayerParent ? pPlayer.vCenterFxRoot : vGlobalFxRoot;
                break;
            case StageFx.PlayerLinkType.CenterStack:
                spawnPosition = pPlayer.vCenterStackFxRoot.position;
                parentTransform = fx.vIsPlayerParent ? pPlayer.vCenterStackFxRoot : vGlobalFxRoot;
                break;
            case StageFx.PlayerLinkType.Head:
                spawnPosition = pPlayer.vHeadFxRoot.position;
                parentTransform = fx.vIsPlayerParent == true ? pPlayer.vHeadFxRoot : vGlobalFxRoot;
                break;
            case StageFx.PlayerLinkType.Foots:
                spawnPosition = pPlayer.vFootsFxRoot.position;
                parentTransform = fx.vIsPlayerParent ? pPlayer.vFootsFxRoot : vGlobalFxRoot;
                break;
            case StageFx.PlayerLinkType.Trail:
                spawnPosition = pPlayer.vTrailFxRoot.position;
                parentTransform = fx.vIsPlayerParent == true ? pPlayer.vTrailFxRoot : vGlobalFxRoot;
                break;
            case StageFx.PlayerLinkType.LinkPoint:
                // pFxLinkPointIdx is read only in this case and must be a valid index into
                // vLinkPointRoots.
                spawnPosition = pPlayer.vLinkPointRoots[pFxLinkPointIdx].position;
                parentTransform = fx.vIsPlayerParent ? pPlayer.vLinkPointRoots[pFxLinkPointIdx] : vGlobalFxRoot;
                break;
            case StageFx.PlayerLinkType.Chest:
                spawnPosition = pPlayer.vChestFxRoot.position;
                parentTransform = fx.vIsPlayerParent ? pPlayer.vChestFxRoot : vGlobalFxRoot;
                break;
            default:
                spawnPosition = pPlayer.aTransform.position;
                parentTransform = vGlobalFxRoot;
                break;
        }

        _CreateFx(fx, spawnPosition, parentTransform);


        // Sub-effects are spawned recursively with the same player and link index; they are
        // separate pooled effects, and only the parent is returned.
        for(int i = 0; i < fx.aSubFxAssetKeys.Length; ++i)
        {
            if(fx.aSubFxAssetKeys[i] != null)
            {
                CreatePlayerFx(fx.aSubFxAssetKeys[i], pPlayer, pFxLinkPointIdx);
            }
        }

        return fx;
    }

    public StageFx CreateFx(AssetKey pFxAssetKey, Vector3 pSpawnPosition, Transform pParentTransform)
    {
        StageFx fx = _AllocateFx(pFxAssetKey, null);
        // The given parent is used only when it is non-null and the effect allows player
        // parenting; sub-effects receive the original parent, so each one applies its own flag.
        _CreateFx(fx, pSpawnPosition, pParentTransform != null && fx.vIsPlayerParent ? pParentTransform : vGlobalFxRoot);

        for (int i = 0; i < fx.aSubFxAssetKeys.Length; ++i)
        {
            if (fx.aSubFxAssetKeys[i] != null)
            {
                CreateFx(fx.aSubFxAssetKeys[i], pSpawnPosition, pParentTransform);
            }
        }

        return fx;
    }

    public void DestroyFx(StageFx pStageFx)
    {
        // Only effects this manager created may be pooled here.
        if (pStageFx.aManager != this)
        {
            Logger.LogError("invalid fx - " + this);
            return;
        }


        // Unlinking comes first so the update loop stops visiting the effect; List is null if the
        // effect was never registered or was already removed.
        if(pStageFx.aUpdateNode.List != null)
            pStageFx.aUpdateNode.List.Remove(pStageFx.aUpdateNode);

        if (pStageFx == null || pStageFx.gameObject == null)
            return;

        Stack<StageFx> stack;
        // Instances are interchangeable by asset path, which is what _AllocateFx pops by.
        if (mPoolingStackDictionary.TryGetValue(pStageFx.aAssetKey.aAssetPath, out stack) == false)
        {
            stack = new Stack<StageFx>();
            mPoolingStackDictionary.Add(pStageFx.aAssetKey.aAssetPath, stack);
        }

        stack.Push(pStageFx);

        pStageFx.OnDestroyFx();
        pStageFx.gameObject.SetActive(false);
    }

    public AssetKey ValidateFxAssetKey(AssetInfo pFxAssetInfo, bool pPreLoading, bool pIsSubFx = false)
    {
        if(pIsSubFx == false)
            mIsPreLoading = pPreLoading;

        AssetKey fxAssetKey = AssetManager.get.CreateAssetKey(pFxAssetInfo);
        if (mIsPreLoading)
            mPreLoadingFxList.Add(CreateFx(fxAssetKey, vPreLoadingFxRoot.position, vGlobalFxRoot));

        if(pIsSubFx == false)
            mIsPreLoading = false;
        return fxAssetKey;
    }

    public AssetKey ValidateFxAssetKey(AssetKey pFxAssetKey, bool pPreLoading, bool pIsSubFx = false)
    {
        if(pIsSubFx == false)
            mIsPreLoading = pPreLoading;
        
        if (mIsPreLoading)
            mPreLoadingFxList.Add(CreateFx(pFxAssetKey, vPreLoadingFxRoot.position, vGlobalFxRoot));
        
        if(pIsSubFx == false)
            mIsPreLoading = false;
        return pFxAssetKey;
    }

    public void UpdateDelta(float pDelta)
    {
        // This is the direction opposite the camera's forward; an identity rotation gives
        // (0,0,-1).
        Vector3 cameraOffsetNormalVector = aView.aCameraTransform.rotation * new Vector3(0.0f, 0.0f, -1.0f);

        LinkedListNode<StageFx> iter = mUpdateList.First;
        while (iter != null)
        {
            StageFx fx = iter.Value;

            // The iterator moves forward before any DestroyFx call, because removing a node clears
            // its Next.
            iter = iter.Next;

            // Preloaded effects do not age; they are released by the preloading cleanup below.
            if (fx.vDurationTime > 0.0f && (fx.gameObject.activeSelf == true || mPreLoadingFxList.Contains(fx) == false))
            {
                fx.aLifeTime += pDelta;
                if (fx.aLifeTime > fx.vDurationTime)
                {
                    DestroyFx(fx);

                    // A released effect is not positioned.
                    continue;
                }
            }

            // If the VFX child is gone, the effect is returned to the pool.
            if (fx.aVfxTransform == null)
            {
                DestroyFx(fx);
            }
            else
            {
                if (fx.vCameraOffset != 0.0f)
                    fx.aVfxTransform.position = fx.aTransform.position + cameraOffsetNormalVector * fx.vCameraOffset;

                if (fx.vIsFacingCamera)
                    fx.aVfxTransform.rotation = aView.aCameraTransform.rotation;
                else if (fx.vIsRotationLock)
                    fx.aVfxTransform.rotation = Quaternion.identity;
                // This call writes the VFX position again as aTransform.position plus the offset,
                // even when vCameraOffset is zero, and re-applies camera facing.
                fx.UpdateCameraOffset(aView.aCameraTransform, cameraOffsetNormalVector);
            }
        }

        //pre loading fx 정리.
        if(mPreLoadingFxList.Count > 0)
        {
            // Post-increment: with a value of 3, the checks see 0, 1, 2 and 3, so the release
            // happens on the fourth update. The counter is never reset, so any later preloads are
            // released on the next update.
            if(mPreLoadingFrameIdx++ >= vPreLoadingFrameCount)
            {
                for(int i = 0; i < mPreLoadingFxList.Count; ++i)
                {
                    // Pooling them here makes the next CreateFx of the same path pop an instance
                    // instead of instantiating one.
                    DestroyFx(mPreLoadingFxList[i]);
                }

                mPreLoadingFxList.Clear();
            }
        }
    }

    StageFx _AllocateFx(AssetKey pFxAssetKey, StagePlayer pPlayer)
    {
        StageFx fx = null;
        Stack<StageFx> stack;
        // An existing stack may be empty, so Count is checked before popping.
        if (mPoolingStackDictionary.TryGetValue(pFxAssetKey.aAssetPath, out stack) && stack.Count > 0)
            fx = stack.Pop();

        if (fx == null)
        {
            fx = AssetManager.get.InstantiateComponentObject<StageFx>(pFxAssetKey);
            fx.OnNewFx(this, pFxAssetKey);
        }


        // Preloaded instances stay inactive; otherwise Show may still hide the effect when effects
        // are off globally.
        if(mIsPreLoading)
        {
            fx.gameObject.SetActive(false);
        }
        else
        {
            fx.Show(true);
        }

        if (pPlayer != null)
        {
            // The layer is taken from the first character renderer, and the control flag drives
            // the tagged children.
            fx.SetVfxLayer(pPlayer.aIsControlPlayer, pPlayer.vCharacterRenderers[0].gameObject.layer);
        }

        return fx;
    }

    void _CreateFx(StageFx pStageFx, Vector3 pSpawnPosition, Transform pParentTransform)
    {
        pStageFx.OnCreateFx(pSpawnPosition, pParentTransform);

        // Effects that need nothing per frame never enter the list and leave only through an
        // explicit DestroyFx.
        if (pStageFx.vDurationTime > 0.0f || pStageFx.vCameraOffset != 0.0f || pStageFx.vIsFacingCamera || pStageFx.vIsRotationLock)
            mUpdateList.AddLast(pStageFx.aUpdateNode);
    }
}

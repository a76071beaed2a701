/*
 * A pooled stage effect that owns one instantiated VFX prefab child and the settings the manager
 * reads each frame. The manager calls OnNewFx once, when an instance is first made: it
 * instantiates the prefab under this object and resolves sub-effect keys. OnCreateFx runs each
 * time the instance is taken from the pool and placed, and OnDestroyFx runs just before the
 * manager deactivates it back into the pool. aUpdateNode and aLifeTime are state the manager reads
 * and writes while the effect is in its update list. The tile and acc-effect helpers find their
 * component on the VFX child on first use and keep it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// VFX를 가질 수 있도록 하는 오브젝트임.
/// - OnNewFx(): 최초 생성시 호출됨.
/// - OnCreateFx(): vVfxPrefab이 생성된 이후에 호출됨.
/// - OnDestroyFx(): vVfxPrefab이 파괴되기 전에 호출됨.
/// </summary>
public class StageFx : MonoBehaviour
{
    public GameObject vVfxPrefab;

    /// <summary>
    /// Only a value greater than zero makes the manager age and release the effect, so zero behaves
    /// like a negative value.
    /// </summary>
    public float vDurationTime = 1.0f; //0 보다 작으면 무한 반복

    public float vCameraOffset;
    public bool vIsFacingCamera;
    public bool vIsRotationLock;

    /// <summary>
    /// Chooses the player root that CreatePlayerFx spawns at; None falls to the default branch,
    /// which uses the player's own position under the global root.
    /// </summary>
    public enum PlayerLinkType
    {
        Center,
        CenterStack,
        Head,
        Foots,
        LinkPoint,
        Trail,
        None,
        Chest,
    }

    public PlayerLinkType vPlayerLinkType;

    /// <summary>
    /// When true, Show ignores the global effect-off setting.
    /// </summary>
    public bool vIsEffectOffForbidden = false;

    /// <summary>
    /// When false, the manager parents the effect to its global root, but the spawn position still
    /// comes from the chosen link point.
    /// </summary>
    public bool vIsPlayerParent = true;

    public StageFxManager aManager { get; private set; }
    public AssetKey aAssetKey { get; private set; }
    public Transform aTransform { get; private set; }
    public Transform aVfxTransform { get; private set; }

    public AssetInfo[] vSubFxAssetInfos;
    /// <summary>
    /// Index-aligned with vSubFxAssetInfos; slots whose info fails CheckValid stay null, and the
    /// manager skips null slots when spawning sub-effects.
    /// </summary>
    public AssetKey[] aSubFxAssetKeys;

    /// <summary>
    /// Made once and reused across pool cycles; its List is null whenever the effect is not in the
    /// manager's update list.
    /// </summary>
    public LinkedListNode<StageFx> aUpdateNode { get; private set; }
    public float aLifeTime { get; set; }

    void Awake()
    {
        if (vVfxPrefab == null)
            Logger.LogError("vVfxPrefab is empty - " + this);
    }

    public virtual void OnNewFx(StageFxManager pManager, AssetKey pAssetKey)
    {
        aManager = pManager;
        aAssetKey = pAssetKey;

        // aTransform must be set before the VFX child is parented to it.
        ValidateTransform();

        GameObject vfxObject = GameObject.Instantiate(vVfxPrefab);
        aVfxTransform = vfxObject.transform;
        aVfxTransform.parent = aTransform;
        aVfxTransform.localPosition = Vector3.zero;

        aUpdateNode = new LinkedListNode<StageFx>(this);

        aSubFxAssetKeys = new AssetKey[vSubFxAssetInfos.Length];

        for (int i = 0; i < vSubFxAssetInfos.Length; ++i)
        {
            if (vSubFxAssetInfos[i].CheckValid())
                aSubFxAssetKeys[i] = aManager.ValidateFxAssetKey(vSubFxAssetInfos[i], false, true);
        }
    }

    public void SetVfxLayer(bool isOnOff, LayerMask layerMask)
    {
        // Includes this object's own transform and inactive children.
        Transform[] childrens = transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in childrens)
        {
            child.gameObject.layer = layerMask;
            // Children tagged this way are turned on only when isOnOff is true; the manager passes
            // whether the player is the controlled one.
            if (child.CompareTag("isOppDisable") == true)
            {
                child.gameObject.SetActive(isOnOff);
            }
        }
    }

    public virtual void OnCreateFx(Vector3 pSpawnPosition, Transform pParentTransform)
    {
        if (this == null || gameObject == null)
            return;

        aTransform.position = pSpawnPosition;
        aTransform.parent = pParentTransform;

        // Reset so that a pooled instance gets its full duration again.
        aLifeTime = 0.0f;
        // Camera-facing effects keep their rotation, because the manager overwrites it every
        // frame.
        if (vIsFacingCamera == false)
            aTransform.localRotation = Quaternion.identity;
    }

    public virtual void OnDestroyFx()
    {
    }

    /// <summary>
    /// The GameObject is not destroyed; the manager puts the instance back into its pool.
    /// </summary>
    public void Destroy()
    {
        aManager.DestroyFx(this);
    }

    public void ValidateTransform()
    {
        if (aTransform == null)
            aTransform = transform;
    }

    public void UpdateCameraOffset(Transform pCameraTransform, Vector3 pOffsetNormalVector)
    {
        if (vIsFacingCamera)
            aVfxTransform.rotation = pCameraTransform.rotation;

        // For example, with an identity camera rotation the normal is (0,0,-1), and a
        // vCameraOffset of 0.5 puts the VFX 0.5 units toward -z from aTransform.
        aVfxTransform.position = aTransform.position + pOffsetNormalVector * vCameraOffset;
    }

    TileAnimationParticle mTileAnimationParticle;
    /// <summary>
    /// TileAnimationParticle에 해당 index를 대입함.
    /// </summary>
    public virtual void UpdateTile(int pTileIdx)
    {
        // The component is looked up on the VFX child the first time it is needed and kept for
        // later calls.
        if (mTileAnimationParticle == null)
            _ValidateTileAnimationParticle();

        mTileAnimationParticle.UpdateTile(pTileIdx);
    }

    public virtual void UpdateOtherTile(int pParticleSystemIndex, int pTileIdx)
    {
        if (mTileAnimationParticle == null)
            _ValidateTileAnimationParticle();

        mTileAnimationParticle.UpdateOtherTile(pParticleSystemIndex, pTileIdx);
    }

    AccEffectFx mAccEffectFx;
    public void UpdateEffectFx(JumpAccSpec pAccSpec)
    {
        if (_ValidateAccEffectFx())
            mAccEffectFx.UpdateFx(pAccSpec);
    }

    public void Show(bool pIsShow)
    {
        // For example, pIsShow true with effects off globally and vIsEffectOffForbidden false
        // gives false, so the effect is hidden.
        bool isShow = pIsShow && (vIsEffectOffForbidden || GameManager.main.aIsEffectOn);

        if (this == null)
            return;

        if (gameObject.activeInHierarchy != isShow)
            gameObject.SetActive(isShow);
    }

    private void _ValidateTileAnimationParticle()
    {
        mTileAnimationParticle = aVfxTransform.GetComponent<TileAnimationParticle>();
        if (mTileAnimationParticle == null)
            Logger.LogError("can't find TileAnimationParticle - " + this);
    }

    private bool _ValidateAccEffectFx()
    {
        // A failed lookup returns false, so UpdateEffectFx skips the update; the lookup runs again
        // on each call until the component is found.
        if (mAccEffectFx == null)
        {
            mAccEffectFx = aVfxTransform.GetComponent<AccEffectFx>();
            if (mAccEffectFx == null)
            {
                Logger.LogError("can't find AccEffectFx - " + this);
                return false;
            }
        }

        return true;
    }
}

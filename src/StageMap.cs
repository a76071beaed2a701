/*
 * Builds and maintains the visible part of a stage from a JumpMap: platforms, items and several
 * parallax block layers. Load binds a map and resets the loading cursors. Each UpdateScroll turns
 * the scroll position into height windows, and the cursors create or release pooled view objects
 * through the callbacks below. View objects sit in lists that line up index for index with the
 * jump map lists. Jump map delegates release items and rebuild changed platforms. Update advances
 * the shared conveyor texture scroll and roller rotation that conveyor platforms read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageMap : MonoBehaviour
{
    public float vBlockX = 1f;
    public Stage vStage;
    public StageMapPlatformPool vPlatformPool;
    public Transform vPlatformRoot;
    public float vPlatformZ;
    public StageMapItemPool vItemPool;
    public Transform vItemRoot;
    public float vItemZ;
    public StageMapBlockPool vBlockPool;
    public Transform[] vBlockRoots;
    public float vBlockZ;
    public StageMapBottomFlame vBottomFlame;
    public Material vLeftConveyerShareMaterial;
    public Material vRightConveyerShareMaterial;
    public Vector2 vLeftConveyerMaterialScrollVector = new Vector2(-2.0f, 0.0f);
    public Vector2 vRightConveyerMaterialScrollVector = new Vector2(2.0f, 0.0f);
    public Vector3 vConveyerRollerRotationOffset = new Vector3(90.0f, 0.0f, 0.0f);
    public float vConveyerRollerRotationSpeed = -400.0f;
    public AudioSource vPlatformAudioSource;
    public Renderer vScreenFxRenderer;
    public Renderer vScreenFx2Renderer;

    public JumpMap aJumpMap { get; private set; }
    public Transform aTransform { get; private set; }
    public List<StageMapPlatform> aPlatformList { get; private set; }
    public List<StageMapItem> aItemList { get; private set; }
    public List<StageMapBlock>[] aBlockLists { get; private set; }


    public Material aLeftConveyerMaterial { get; private set; }
    public Material aRightConveyerMaterial { get; private set; }
    public Quaternion aLeftConveyerRollerRotation { get; private set; }
    public Quaternion aRightConveyerRollerRotation { get; private set; }

    /// <summary>
    /// Jump map lists captured by Load. The view lists aPlatformList, aItemList and aBlockLists are
    /// padded to these lengths and use the same positions, so view slot i holds the object built
    /// from entry i, or null while it is not loaded.
    /// </summary>
    List<JumpMapPlatform> mJumpMapPlatformList;
    StageMapLoadingCursor mPlatformLoadingCursor;
    List<JumpMapItem> aJumpMapItemList;
    List<JumpMapBlock>[] aJumpMapBlockLists;
    /// <summary>
    /// One cursor per block layer, all sharing the block callbacks; Init tells each one its layer.
    /// </summary>
    StageMapLoadingCursor[] mBlockLoadingCursors;
    /// <summary>
    /// Accumulated roller angle in degrees, applied after the fixed base rotation in
    /// mConveyerRollerRotationOffset.
    /// </summary>
    float mRollerRotationAngle;
    Quaternion mConveyerRollerRotationOffset;

    #region Unity API
    void Awake()
    {
        // A missing reference is only logged; Awake carries on, and later calls use the fields as
        // they are.
        if (vStage == null)
        {
            Logger.LogError("vStage is empty - " + this);
        }
        if (vPlatformPool == null)
        {
            Logger.LogError("vPlatformPool is empty - " + this);
        }
        if (vItemPool == null)
        {
            Logger.LogError("vItemPool is empty - " + this);
        }
        if (vBlockPool == null)
        {
            Logger.LogError("vBlockPool is empty - " + this);
        }
        if (vBlockRoots.Length != GameConfig.get.aBlockLayerCount)
        {
            Logger.LogError("vBlockRoots.Length mismatch - " + this);
        }
        if (vBottomFlame == null)
        {
            Logger.LogError("vBottomFlame is empty - " + this);
        }
        if (vLeftConveyerShareMaterial == null)
        {
            Logger.LogError("vLeftConveyerShareMaterial is empty - " + this);
        }
        if (vRightConveyerShareMaterial == null)
        {
            Logger.LogError("vRightConveyerShareMaterial is empty - " + this);
        }
        if (vPlatformAudioSource == null)
        {
            Logger.LogError("vPlatformAudioSource is empty - " + this);
        }
        if (vScreenFxRenderer == null)
        {
            Logger.LogError("vScreenFxRenderer is empty - " + this);
        }
        if (vScreenFx2Renderer == null)
        {
            Logger.LogError("vScreenFx2Renderer is empty - " + this);
        }
		    
        aTransform = transform;

        aPlatformList = new List<StageMapPlatform>();
        // Platforms are treated as having no height span, so the same getter serves for both the
        // lower and upper height the cursor asks for.
        mPlatformLoadingCursor = new StageMapLoadingCursor(
            _OnGetPlatformHeight,
            _OnGetPlatformHeight,
            _OnCheckPlatformList,
            _OnCreatePlatform,
            _OnDestroyPlatform
        );

        aItemList = new List<StageMapItem>();

        aBlockLists = new List<StageMapBlock>[GameConfig.get.aBlockLayerCount];
        mBlockLoadingCursors = new StageMapLoadingCursor[GameConfig.get.aBlockLayerCount];
        for (int i = 0; i < GameConfig.get.aBlockLayerCount; ++i)
        {
            aBlockLists[i] = new List<StageMapBlock>();
            // A block spans from aHeightY up to aHeightY plus aBlockHeight, so block cursors get
            // separate min and max getters.
            mBlockLoadingCursors[i] = new StageMapLoadingCursor(
                _OnGetBlockMinHeight,
                _OnGetBlockMaxHeight,
                _OnCheckBlockList,
                _OnCreateBlock,
                _OnDestroyBlock
            );
        }

        // These are copies of the shared materials, so the texture scrolling in
        // _UpdateConveryerState changes only these instances, which conveyor platforms pick up,
        // and not the shared assets.
        aLeftConveyerMaterial = new Material(vLeftConveyerShareMaterial);
        aRightConveyerMaterial = new Material(vRightConveyerShareMaterial);
        mRollerRotationAngle = 0f;
        mConveyerRollerRotationOffset = Quaternion.Euler(vConveyerRollerRotationOffset);
    }

    public void Update()
    {
        _UpdateConveryerState();
    }
	#endregion Unity API

    /// <summary>
    /// Needs Awake to have run. Reset returns every loaded object to its pool while the previous
    /// jump map lists are still held; then the new lists and delegates are taken over and the
    /// cursors are restarted.
    /// </summary>
    public void Load(JumpMap pJumpMap)
    {
        Reset();

        aJumpMap = pJumpMap;
        mJumpMapPlatformList = pJumpMap.aPlatformList;
        aJumpMapItemList = pJumpMap.aItemList;
        aJumpMapBlockLists = pJumpMap.aBlockLists;
        // The jump map calls back here when an item is removed or a platform turns into a spring,
        // so the matching view object is released or rebuilt.
        aJumpMap.aOnDestroyItemDelegate = _OnDestroyItem;
        aJumpMap.aOnChangeToSpringDelegate = _OnChangeToSpring;

        // Screen FX colours are stored as 0 to 255 integers in RGBA order and scaled to Unity's 0
        // to 1 range. The cast requires the first renderer to be a SpriteRenderer.
        int[] lScreenFXColors = aJumpMap.aNextEnvironmentSpec.aScreenFXColors;
        ((SpriteRenderer)vScreenFxRenderer).color = new Color(lScreenFXColors[0] / 255.0f, lScreenFXColors[1] / 255.0f, lScreenFXColors[2] / 255.0f, lScreenFXColors[3] / 255.0f);

        int[] lScreenFX2Colors = aJumpMap.aNextEnvironmentSpec.aScreenFX2Colors;
        // Reading materials gives this renderer its own material instances, so the tint does not
        // reach other renderers that use the same asset.
        vScreenFx2Renderer.materials[0].SetColor("_TintColor", new Color(lScreenFX2Colors[0] / 255.0f, lScreenFX2Colors[1] / 255.0f, lScreenFX2Colors[2] / 255.0f, lScreenFX2Colors[3] / 255.0f));

        // Ambient values are used as 0 to 1 floats without scaling. Flat mode makes this single
        // colour the whole ambient light.
        float[] lAmbientColors = aJumpMap.aNextEnvironmentSpec.aAmbientColors;
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
        RenderSettings.ambientLight = new Color(lAmbientColors[0], lAmbientColors[1], lAmbientColors[2]);

        vBottomFlame.Init(pJumpMap.aBottomFlame);
        // Platform callbacks ignore the layer index, so -1 is passed. Block callbacks use it to
        // pick their layer lists, so each block cursor gets its own index i.
        mPlatformLoadingCursor.Init(-1);
        for (int i = 0; i < GameConfig.get.aBlockLayerCount; ++i)
        {
            mBlockLoadingCursors[i].Init(i);
        }
    }

    /// <summary>
    /// Warms the three pools one step per frame to spread the instantiation cost. It reads
    /// aJumpMap, so it must run after Load.
    /// </summary>
    public IEnumerator PreCreatePrefabs()
    {
        yield return null;

        // preparation StageMapPlatform
        vPlatformPool.PreCreatePlatform(aJumpMap);
        yield return null;

        // preparation StageMapItem
        vItemPool.PreCreateItem();
        yield return null;

        // preparation StageMapBlock
        vBlockPool.PreCreateBlock(aJumpMap);
        yield return null;
    }

    /// <summary>
    /// Platforms are released first, and _OnDestroyPlatform also releases each platform's drop
    /// item; the item loop then skips those null slots. On the first call the lists are empty, so
    /// jump map lists that are not yet set are never read.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < aPlatformList.Count; ++i)
        {
            if (aPlatformList[i] != null)
            {
                _OnDestroyPlatform(-1, i);
            }
        }
        aPlatformList.Clear();

        for (int i = 0; i < aItemList.Count; ++i)
        {
            if (aItemList[i] != null)
            {
                _DestroyItem(i);
            }
        }
        aItemList.Clear();

        for (int i = 0; i < GameConfig.get.aBlockLayerCount; ++i)
        {
            for (int j = 0; j < aBlockLists[i].Count; ++j)
            {
                if (aBlockLists[i][j] != null)
                {
                    _OnDestroyBlock(i, j);
                }
            }
            aBlockLists[i].Clear();
        }

        aJumpMap = null;
    }

    /// <summary>
    /// Scroll values are in world units and are turned into thousandths to match the integer
    /// heights in the jump map. With pWorldScrollViewY 5.5 and pPlatformScrollViewOffset 2.5, the
    /// platform window is 3000 to 8000.
    /// </summary>
    public void UpdateScroll(float pWorldScrollViewY, float pPlatformScrollViewOffset, float[] pLayerScrollViewOffsets)
    {
        int lPlatformScrollHeightMin = Mathf.CeilToInt((pWorldScrollViewY - pPlatformScrollViewOffset) * 1000f);
        int lPlatformScrollHeightMax = Mathf.CeilToInt((pWorldScrollViewY + pPlatformScrollViewOffset) * 1000f);

        // This is logged, with sync time and construction state, when aNextPlatformHeight lies
        // below the top of the window. The update still goes on with the entries present.
        if (aJumpMap.aNextPlatformHeight < lPlatformScrollHeightMax)
        {
            Logger.LogError(string.Format("SyncTime = {0} aJumpMap.aNextPlatformHeight = {1}, lPlatformScrollHeightMax = {2}, IsConstructed = {3}", vStage.aJumpRoom.aSyncTime, aJumpMap.aNextPlatformHeight, lPlatformScrollHeightMax, aJumpMap.aIsConstructed));
        }

        // Padding must happen before the cursors run, since their presence checks and create
        // callbacks index the view lists by jump map position.
        _ConstructObjectList();

        // The last valid index bounds the cursor's walk over the platform list.
        mPlatformLoadingCursor.UpdateScroll(lPlatformScrollHeightMin, lPlatformScrollHeightMax, mJumpMapPlatformList.Count - 1);

        for (int i = 0; i < GameConfig.get.aBlockLayerCount; ++i)
        {
            float lLayerScrollRatio = GameConfig.get.aBlockLayerScrollRatios[i];
            float lLayerScrollOffset = -pLayerScrollViewOffsets[i];
            float lLayerScrollOffsetMax = pLayerScrollViewOffsets[i];
            // Each layer follows the scroll only by its ratio. Example: ratio 0.5, aScrollHeight
            // 10, pWorldScrollViewY 20 and layer offset 4 give lLayerDiffY 5, a window of 11000 to
            // 19000, and a root y of 20 - 10 - 5 = 5.
            float lLayerDiffY = vStage.vView.aScrollHeight * (1f - lLayerScrollRatio);
            int lLayerScrollHeightMin = Mathf.CeilToInt(((pWorldScrollViewY * lLayerScrollRatio) + lLayerScrollOffset + lLayerDiffY) * 1000f);
            int lLayerScrollHeightMax = Mathf.CeilToInt(((pWorldScrollViewY * lLayerScrollRatio) + lLayerScrollOffsetMax + lLayerDiffY) * 1000f);

            mBlockLoadingCursors[i].UpdateScroll(lLayerScrollHeightMin, lLayerScrollHeightMax, aJumpMapBlockLists[i].Count - 1);

            Vector3 blockRootPosition = vBlockRoots[i].position;
            // A block at height h sits at world y h + Y(1 - ratio) - lLayerDiffY. It therefore
            // falls inside pWorldScrollViewY plus or minus the layer offset exactly when h is
            // inside the window computed above.
            blockRootPosition.y = pWorldScrollViewY - (pWorldScrollViewY * lLayerScrollRatio);
            blockRootPosition.y -= lLayerDiffY;
            vBlockRoots[i].position = blockRootPosition;
        }
    }

    /// <summary>
    /// Grows each view list with null slots until it is as long as its jump map list; it never
    /// shrinks them.
    /// </summary>
    private void _ConstructObjectList()
    {
        while (aPlatformList.Count < mJumpMapPlatformList.Count)
        {
            aPlatformList.Add(null);
        }
        while (aItemList.Count < aJumpMapItemList.Count)
        {
            aItemList.Add(null);
        }
        for (int i = 0; i < GameConfig.get.aBlockLayerCount; ++i)
        {
            while (aBlockLists[i].Count < aJumpMapBlockLists[i].Count)
            {
                aBlockLists[i].Add(null);
            }
        }
    }

    private int _OnGetPlatformHeight(int pLayerIdx, int pObjectIdx)
    {
        return mJumpMapPlatformList[pObjectIdx].aHeightY;
    }
    private bool _OnCheckPlatformList(int pLayerIdx, int pObjectIdx)
    {
        return aPlatformList[pObjectIdx] != null;
    }
    /// <summary>
    /// A null jump map entry is skipped and its slot stays null. A platform that carries a drop
    /// item also brings that item into view, linked to the platform as its bottom platform.
    /// </summary>
    private void _OnCreatePlatform(int pLayerIdx, int pPlatformIdx)
    {
        JumpMapPlatform lJumpMapPlatform = mJumpMapPlatformList[pPlatformIdx];
        if (lJumpMapPlatform == null)
        {
            return;
        }

        StageMapPlatform lPlatform = vPlatformPool.CreatePlatform(this, lJumpMapPlatform, vPlatformRoot);
        aPlatformList[pPlatformIdx] = lPlatform;
        
        if (lJumpMapPlatform.aDropItem != null)
        {
            _CreateItem(lJumpMapPlatform.aDropItem.aIdx, lPlatform);
        }
    }
    /// <summary>
    /// The bounds check guards the lookup when the index lies past the jump map list. The drop item
    /// is released together with its platform.
    /// </summary>
    private void _OnDestroyPlatform(int pLayerIdx, int pPlatformIdx)
    {
        JumpMapPlatform lJumpMapPlatform = null;
        if (pPlatformIdx < mJumpMapPlatformList.Count)
        {
            lJumpMapPlatform = mJumpMapPlatformList[pPlatformIdx];
        }
        if (lJumpMapPlatform != null && lJumpMapPlatform.aDropItem != null)
        {
            _DestroyItem(lJumpMapPlatform.aDropItem.aIdx);
        }

        vPlatformPool.DestroyPlatform(aPlatformList[pPlatformIdx]);
        aPlatformList[pPlatformIdx] = null;
    }

    /// <summary>
    /// Rebuilds a loaded platform from its current jump map entry. Children under aLinkObjectRoot
    /// are collected first, since reparenting while enumerating a Transform changes its child list,
    /// and are then moved onto the new instance so attached objects survive the swap. Unloaded
    /// slots and null entries are left alone.
    /// </summary>
    void _ChangePlatform(int pPlatformIdx)
    {
        JumpMapPlatform lJumpMapPlatform = mJumpMapPlatformList[pPlatformIdx];
        if (lJumpMapPlatform == null)
        {
            return;
        }

        if (aPlatformList.Count <= pPlatformIdx || aPlatformList[pPlatformIdx] == null)
        {
            return;
        }

        List<Transform> lDetachTransformList = new List<Transform>();
        foreach (Transform lLinkTransform in aPlatformList[pPlatformIdx].aLinkObjectRoot)
        {
            lDetachTransformList.Add(lLinkTransform);
        }
        for (int i = 0; i < lDetachTransformList.Count; ++i)
        {
            lDetachTransformList[i].parent = null;
        }

        vPlatformPool.DestroyPlatform(aPlatformList[pPlatformIdx]);

        StageMapPlatform lPlatform = vPlatformPool.CreatePlatform(this, lJumpMapPlatform, vPlatformRoot);
        for (int i = 0; i < lDetachTransformList.Count; ++i)
        {
            lDetachTransformList[i].parent = lPlatform.aLinkObjectRoot;
        }
        aPlatformList[pPlatformIdx] = lPlatform;
    }

    /// <summary>
    /// A null jump map item is skipped, leaving its slot empty.
    /// </summary>
    void _CreateItem(int pItemIdx, StageMapPlatform pBottomPlatform)
    {
        JumpMapItem lJumpMapItem = aJumpMapItemList[pItemIdx];
        if (lJumpMapItem == null)
        {
            return;
        }

        StageMapItem lItem = vItemPool.CreateItem(this, lJumpMapItem, vItemRoot);
        lItem.vBottomPlatform = pBottomPlatform;
        aItemList[pItemIdx] = lItem;
    }

    /// <summary>
    /// Out-of-range or empty slots are ignored, so an item can be released twice without error, for
    /// example by its platform and by the jump map delegate. The bottom platform link is cleared
    /// before the item goes back to the pool.
    /// </summary>
    void _DestroyItem(int pItemIdx)
    {
        if (aItemList.Count <= pItemIdx)
        {
            return;
        }

        if (aItemList[pItemIdx] == null)
        {
            return;
        }

        aItemList[pItemIdx].vBottomPlatform = null;
        vItemPool.DestroyItem(aItemList[pItemIdx]);
        aItemList[pItemIdx] = null;
    }

    private int _OnGetBlockMinHeight(int pLayerIdx, int pObjectIdx)
    {
        return aJumpMapBlockLists[pLayerIdx][pObjectIdx].aHeightY;
    }
    private int _OnGetBlockMaxHeight(int pLayerIdx, int pObjectIdx)
    {
        return aJumpMapBlockLists[pLayerIdx][pObjectIdx].aHeightY + aJumpMapBlockLists[pLayerIdx][pObjectIdx].aBlockSpec.aBlockHeight;
    }
    private bool _OnCheckBlockList(int pLayerIdx, int pObjectIdx)
    {
        return (aBlockLists[pLayerIdx][pObjectIdx] != null);
    }
    private void _OnCreateBlock(int pLayerIdx, int pBlockIdx)
    {
        JumpMapBlock lJumpMapBlock = aJumpMapBlockLists[pLayerIdx][pBlockIdx];
        if (lJumpMapBlock == null)
        {
            return;
        }

        StageMapBlock lBlock = vBlockPool.CreateBlock(this, lJumpMapBlock, vBlockRoots[pLayerIdx]);
        aBlockLists[pLayerIdx][pBlockIdx] = lBlock;
    }
    private void _OnDestroyBlock(int pLayerIdx, int pBlockIdx)
    {
        vBlockPool.DestroyBlock(aBlockLists[pLayerIdx][pBlockIdx]);
        aBlockLists[pLayerIdx][pBlockIdx] = null;
    }
    /// <summary>
    /// These are the delegate targets set in Load; each maps the jump map object back to its index.
    /// </summary>
    private void _OnDestroyItem(JumpMapItem pJumpMapItem)
    {
        _DestroyItem(pJumpMapItem.aIdx);
    }
    private void _OnChangeToSpring(JumpMapPlatform pChangedJumpMapPlatform)
    {
        _ChangePlatform(pChangedJumpMapPlatform.aIdx);
    }

    /// <summary>
    /// The main, mask and bump offsets all advance by the same scroll vector per second, so they
    /// stay aligned; with (-2, 0) and a 0.5 s frame, x moves by -1. The roller angle changes by
    /// -400 degrees per second by default, and the right rotation uses the negated angle so the two
    /// directions spin opposite ways.
    /// </summary>
    private void _UpdateConveryerState()
    {
        aLeftConveyerMaterial.SetTextureOffset("_MainTex", aLeftConveyerMaterial.GetTextureOffset("_MainTex") + (vLeftConveyerMaterialScrollVector * Time.deltaTime));
        aLeftConveyerMaterial.SetTextureOffset("_MaskTex", aLeftConveyerMaterial.GetTextureOffset("_MaskTex") + (vLeftConveyerMaterialScrollVector * Time.deltaTime));
        aLeftConveyerMaterial.SetTextureOffset("_BumpMap", aLeftConveyerMaterial.GetTextureOffset("_BumpMap") + (vLeftConveyerMaterialScrollVector * Time.deltaTime));

        aRightConveyerMaterial.SetTextureOffset("_MainTex", aRightConveyerMaterial.GetTextureOffset("_MainTex") + (vRightConveyerMaterialScrollVector * Time.deltaTime));
        aRightConveyerMaterial.SetTextureOffset("_MaskTex", aRightConveyerMaterial.GetTextureOffset("_MaskTex") + (vRightConveyerMaterialScrollVector * Time.deltaTime));
        aRightConveyerMaterial.SetTextureOffset("_BumpMap", aRightConveyerMaterial.GetTextureOffset("_BumpMap") + (vRightConveyerMaterialScrollVector * Time.deltaTime));

        mRollerRotationAngle += vConveyerRollerRotationSpeed * Time.deltaTime;
        aLeftConveyerRollerRotation = mConveyerRollerRotationOffset * Quaternion.Euler(0, mRollerRotationAngle, 0);
        aRightConveyerRollerRotation = mConveyerRollerRotationOffset * Quaternion.Euler(0, -mRollerRotationAngle, 0);
    }
}

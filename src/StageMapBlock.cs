/*
 * View object for one background block, handed out and taken back by StageMapBlockPool. A new
 * instance caches its transform in OnNewBlock. OnCreateBlock binds it to the map and its jump map
 * block and places it under its layer root, and OnDestroyBlock drops those references before
 * pooling. Objects in vEnableOnJumpObjects stay hidden until the stage's view player is playing.
 */
using UnityEngine;
using System.Collections;

public class StageMapBlock : MonoBehaviour
{
    public GameObject[] vEnableOnJumpObjects;

    public Transform aTransform
    {
        get { return mTransform; }
    }

    public StageMap aMap
    {
        get { return mMap; }
    }

    public JumpMapBlock aJumpMapBlock
    {
        get { return mJumpMapBlock; }
    }

    public AssetKey aAssetKey { get; private set; }

    Transform mTransform;
    StageMap mMap;
    JumpMapBlock mJumpMapBlock;

    #region Unity API
    void Awake()
    {
        OnNewBlock();
    }
	#endregion Unity API

    public virtual void OnNewBlock()
    {
        ValidateTransform();
    }
    public virtual void OnCreateBlock(StageMap pMap, JumpMapBlock pJumpMapBlock)
    {
        mMap = pMap;
        mJumpMapBlock = pJumpMapBlock;

        aAssetKey = pJumpMapBlock.aBlockSpec.aPrefabAssetKey;

        // Transform
        mTransform.localPosition = new Vector3(pMap.vBlockX, (float)(pJumpMapBlock.aHeightY) * 0.001f, pMap.vBlockZ);

        if (vEnableOnJumpObjects.Length > 0)
        {
            // The wait starts only while no player is playing yet.
            if (aMap.vStage.aViewPlayer == null || aMap.vStage.aViewPlayer.aJumpPlayer.aIsPlaying == false)
            {
                StartCoroutine(_WaitPlayerJump());
            }
        }
    }
    public virtual void OnDestroyBlock()
    {
        mMap = null;
        mJumpMapBlock = null;
    }

    public void ValidateTransform()
    {
        if (mTransform == null)
        {
            mTransform = transform;
        }
    }

    /// <summary>
    /// Ends at once when every listed object is null. Otherwise it polls each frame until play
    /// starts, then reactivates the objects.
    /// </summary>
    private IEnumerator _WaitPlayerJump()
    {
        bool lIsWait = false;
        for (int i = 0; i < vEnableOnJumpObjects.Length; ++i)
        {
            if (vEnableOnJumpObjects[i] != null)
            {
                vEnableOnJumpObjects[i].SetActive(false);
                lIsWait = true;
            }
        }

        if (lIsWait == false)
        {
            yield break;
        }

        while (aMap.vStage.aViewPlayer == null || aMap.vStage.aViewPlayer.aJumpPlayer.aIsPlaying == false)
        {
            yield return null;
        }

        for (int i = 0; i < vEnableOnJumpObjects.Length; ++i)
        {
            if (vEnableOnJumpObjects[i] != null)
            {
                vEnableOnJumpObjects[i].SetActive(true);
            }
        }
    }
}

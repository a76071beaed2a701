/*
 * Pools StageMapBlock instances in stacks keyed by prefab asset path. CreateBlock pops a pooled
 * instance or instantiates a new one, then activates, parents and binds it. DestroyBlock pushes it
 * back, unbinds it and deactivates it. PreCreateBlock fills the stacks ahead of play.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageMapBlockPool : MonoBehaviour
{
    Dictionary<string, Stack<StageMapBlock>> mPoolingStackDictionary = new Dictionary<string, Stack<StageMapBlock>>();

    public void PreCreateBlock(JumpMap pJumpMap)
    {
        for (int i = 0; i < pJumpMap.aBlockLists.Length; ++i)
        {
            // Two rounds per layer, and each block entry adds one instance to its path's stack per
            // round. A layer with three entries of one prefab therefore leaves six pooled
            // instances.
            int lPreCreaateCount = 2;
            while (lPreCreaateCount-- > 0)
            {
                for (int j = 0; j < pJumpMap.aBlockLists[i].Count; ++j)
                {
                    string lAssetPath = pJumpMap.aBlockLists[i][j].aBlockSpec.aPrefabAssetKey.aAssetPath;
                    // Fresh instances are not yet bound to a jump map block, so the path is passed
                    // in rather than read from the instance.
                    DestroyBlock(AssetManager.get.InstantiateComponentObject<StageMapBlock>(pJumpMap.aBlockLists[i][j].aBlockSpec.aPrefabAssetKey), lAssetPath);
                }
            }
        }
    }

    public StageMapBlock CreateBlock(StageMap pMap, JumpMapBlock pJumpMapBlock, Transform pParent)
    {
        StageMapBlock lStageMapBlock;
        Stack<StageMapBlock> lPoolingStack;
        if (mPoolingStackDictionary.TryGetValue(pJumpMapBlock.aBlockSpec.aPrefabAssetKey.aAssetPath, out lPoolingStack) && lPoolingStack.Count > 0)
        {
            lStageMapBlock = lPoolingStack.Pop();
        }
        else
        {
            lStageMapBlock = AssetManager.get.InstantiateComponentObject<StageMapBlock>(pJumpMapBlock.aBlockSpec.aPrefabAssetKey);
            lStageMapBlock.OnNewBlock();
        }

        // Activation comes before OnCreateBlock because that call may start a coroutine, which
        // needs an active GameObject.
        lStageMapBlock.gameObject.SetActive(true);
        lStageMapBlock.aTransform.parent = pParent;
        lStageMapBlock.OnCreateBlock(pMap, pJumpMapBlock);

        return lStageMapBlock;
    }

    public void DestroyBlock(StageMapBlock pStageMapBlock)
    {
        // The path is read here, before OnDestroyBlock clears aJumpMapBlock.
        DestroyBlock(pStageMapBlock, pStageMapBlock.aJumpMapBlock.aBlockSpec.aPrefabAssetKey.aAssetPath);
    }

    private void DestroyBlock(StageMapBlock pStageMapBlock, string pAssetPath)
    {
        Stack<StageMapBlock> lPoolingStack;
        if (mPoolingStackDictionary.TryGetValue(pAssetPath, out lPoolingStack) == false)
        {
            lPoolingStack = new Stack<StageMapBlock>();
            mPoolingStackDictionary.Add(pAssetPath, lPoolingStack);
        }

        lPoolingStack.Push(pStageMapBlock);

        pStageMapBlock.OnDestroyBlock();
        pStageMapBlock.gameObject.SetActive(false);
    }
}

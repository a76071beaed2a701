/*
 * Keeps StageMapItem instances in stacks keyed by prefab asset path, so map items are reused
 * instead of instantiated each time. CreateItem finds the prefab key by using the item's type as
 * an index into GameConfig's aItemPrefabAssetKeys, pops a pooled instance or instantiates a new
 * one (calling OnNewItem), then activates it, reparents it and calls OnCreateItem. DestroyItem
 * pushes the instance back, calls OnDestroyItem and deactivates it. PreCreateItem fills every
 * prefab's stack ahead of use.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageMapItemPool : MonoBehaviour
{
	private Dictionary<string, Stack<StageMapItem>> mPoolingStackDictionary = new Dictionary<string, Stack<StageMapItem>>();

	public void PreCreateItem()
	{
		// The loop body runs six times (num goes 6 to 1), so each prefab path gets six instances
		// pushed.
		int num = 6;
		while (num-- > 0)
		{
			for (int i = 0; i < GameConfig.get.aItemPrefabAssetKeys.Length; i++)
			{
				string aAssetPath = GameConfig.get.aItemPrefabAssetKeys[i].aAssetPath;
				DestroyItem(AssetManager.get.InstantiateComponentObject<StageMapItem>(GameConfig.get.aItemPrefabAssetKeys[i]), aAssetPath);
			}
		}
	}

	public StageMapItem CreateItem(StageMap pMap, JumpMapItem pJumpMapItem, Transform pParent)
	{
		StageMapItem stageMapItem;
		AssetKey assetKey = GameConfig.get.aItemPrefabAssetKeys[(int)pJumpMapItem.aType];
		// A path with no stack yet and an empty stack both lead to a fresh instantiation.
		if (mPoolingStackDictionary.TryGetValue(assetKey.aAssetPath, out var value) && value.Count > 0)
		{
			stageMapItem = value.Pop();
		}
		else
		{
			stageMapItem = AssetManager.get.InstantiateComponentObject<StageMapItem>(assetKey);
			stageMapItem.OnNewItem();
		}
		((Component)stageMapItem).gameObject.SetActive(true);
		stageMapItem.aTransform.parent = pParent;
		stageMapItem.OnCreateItem(pMap, pJumpMapItem);
		return stageMapItem;
	}

	public void DestroyItem(StageMapItem pStageMapItem)
	{
		// The pool key comes from the item's own type, so it must index the same key table
		// CreateItem used.
		AssetKey assetKey = GameConfig.get.aItemPrefabAssetKeys[(int)pStageMapItem.aJumpMapItemType];
		DestroyItem(pStageMapItem, assetKey.aAssetPath);
	}

	private void DestroyItem(StageMapItem pStageMapItem, string pAssetPath)
	{
		// A stack is created the first time an instance of that path is returned.
		if (!mPoolingStackDictionary.TryGetValue(pAssetPath, out var value))
		{
			value = new Stack<StageMapItem>();
			mPoolingStackDictionary.Add(pAssetPath, value);
		}
		value.Push(pStageMapItem);
		pStageMapItem.OnDestroyItem();
		((Component)pStageMapItem).gameObject.SetActive(false);
	}
}

/*
 * Pools AccItem objects behind a singleton that is created lazily. The first Allocate instantiates
 * the pool object and loads the item prefab. After that, Allocate reuses a queued item or
 * instantiates a new one under the given parent. Deallocate moves an item under the pool, hides it
 * and queues it. The instance clears itself on destroy, so the next Allocate builds a fresh pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccItemPool : MonoBehaviour
{
	private static AccItemPool sInst;

	private GameObject mAccItemPrefab;
	private Queue<AccItem> mAccItemPool = new Queue<AccItem>();
	
	void OnDestroy()
	{
		sInst = null;
	}

	public static AccItem Allocate(Transform pParent)
	{
		if (sInst == null)
		{
			sInst = AssetManager.@get.InstantiateComponentObject<AccItemPool>(AssetManager.@get.CreateAssetKey("Prefabs0", "Accessory/AccItemPool"));
			sInst.mAccItemPrefab = AssetManager.@get.Load<GameObject>(AssetManager.@get.CreateAssetKey("Prefabs0", "Accessory/AccItem"));
		}

		return sInst._Allocate(pParent);
	}
	
	public static void Deallocate(AccItem pAccItem)
	{
		// Without a live pool, Deallocate does nothing.
		if (sInst)
		{
			sInst._Deallocate(pAccItem);
		}
	}

	private AccItem _Allocate(Transform pParent)
	{
		AccItem accItem = null;
		if (mAccItemPool.Count == 0)
		{
			accItem = ObjectUtil.AddChildMaintainLocalTran(pParent, mAccItemPrefab).GetComponent<AccItem>();
		}
		else
		{
            accItem = mAccItemPool.Dequeue();
            // A reused item gets the prefab's local position, scale and rotation, matching a
            // freshly instantiated one.
            accItem.transform.SetParent(pParent);
            accItem.transform.localPosition = mAccItemPrefab.transform.localPosition;
            accItem.transform.localScale = mAccItemPrefab.transform.localScale;
            accItem.transform.localRotation = mAccItemPrefab.transform.localRotation;
        }

		if (accItem == null)
		{
			Logger.LogError("Cannot Allocate AccItem", false);
		}
		// Both new and reused items are activated here.
		accItem.gameObject.SetActive(true);

		return accItem;
	}

	private void _Deallocate(AccItem pAccItem)
	{
        // Idle items are kept inactive under the pool object until they are allocated again.
        pAccItem.transform.SetParent(transform);
        pAccItem.gameObject.SetActive(false);
        mAccItemPool.Enqueue(pAccItem);
    }
} // end class AccItemPool

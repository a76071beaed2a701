/*
 * Keeps StageMapPlatform instances in stacks keyed by prefab asset path. PreCreatePlatform fills
 * these stacks from the map's first static and moving platform specs. CreatePlatform pops a pooled
 * instance or instantiates a new one, then activates it, reparents it and calls OnCreatePlatform.
 * DestroyPlatform pushes the instance back, calls OnDestroyPlatform and deactivates it. New
 * instances go through InstantiatePlatform, which multiplies their scale by GameConfig's
 * aPlatformScaleCorrection.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageMapPlatformPool : MonoBehaviour
{
	/// <summary>
	/// Created in Awake, so any pool call made before Awake fails on a null dictionary.
	/// </summary>
	private Dictionary<string, Stack<StageMapPlatform>> mPoolingStackDictionary;

	private void Awake()
	{
		mPoolingStackDictionary = new Dictionary<string, Stack<StageMapPlatform>>();
	}

	public void PreCreatePlatform(JumpMap pJumpMap)
	{
		// Only spec 0 of each table is prewarmed.
		JumpMapPlatformSpec jumpMapPlatformSpec = pJumpMap.aMapSpec.aPlatformSpecTable.aSpecs[0];
		// Covers the 2 by 8 variants for each tile count in the inclusive configured range,
		// skipping null keys. A range of 3 to 5 gives up to 2×8×3×15 = 720 instances.
		for (int i = 0; i < 2; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				for (int k = GameConfig.get.aPlatformTileCountMin; k <= GameConfig.get.aPlatformTileCountMax; k++)
				{
					AssetKey assetKey = jumpMapPlatformSpec.aStaticPlatformAssetKeys[i, j, k];
					if (assetKey != null)
					{
						int num = 15;
						while (num-- > 0)
						{
							// Prewarmed instances get the same setup and scale correction that
							// CreatePlatform applies to new instances.
							DestroyPlatform(InstantiatePlatform(assetKey), assetKey.aAssetPath);
						}
					}
				}
			}
		}
		// Moving platforms have 4 variants per tile count and are prewarmed 15 apiece in the same
		// way.
		JumpMapMovingPlatformSpec jumpMapMovingPlatformSpec = pJumpMap.aMapSpec.aMovingPlatformSpecTable.aSpecs[0];
		for (int l = 0; l < 4; l++)
		{
			for (int m = GameConfig.get.aPlatformTileCountMin; m <= GameConfig.get.aPlatformTileCountMax; m++)
			{
				AssetKey assetKey2 = jumpMapMovingPlatformSpec.aMovingPlatformAssetKeys[l, m];
				if (assetKey2 == null)
				{
					continue;
				}
				int num2 = 15;
				while (num2-- > 0)
				{
					DestroyPlatform(InstantiatePlatform(assetKey2), assetKey2.aAssetPath);
				}
			}
		}
	}

	public StageMapPlatform CreatePlatform(StageMap pMap, JumpMapPlatform pJumpMapPlatform, Transform pParent)
	{
		StageMapPlatform stageMapPlatform;
		// The pool is looked up by the data platform's asset path, which is the same path
		// DestroyPlatform later pushes under.
		if (mPoolingStackDictionary.TryGetValue(pJumpMapPlatform.aAssetKey.aAssetPath, out var value) && value.Count > 0)
		{
			stageMapPlatform = value.Pop();
		}
		else
		{
			stageMapPlatform = InstantiatePlatform(pJumpMapPlatform.aAssetKey);
		}
		((Component)stageMapPlatform).gameObject.SetActive(true);
		stageMapPlatform.aTransform.parent = pParent;
		stageMapPlatform.OnCreatePlatform(pMap, pJumpMapPlatform);
		return stageMapPlatform;
	}

	private StageMapPlatform InstantiatePlatform(AssetKey pAssetKey)
	{
		StageMapPlatform stageMapPlatform = AssetManager.get.InstantiateComponentObject<StageMapPlatform>(pAssetKey);
		// Scale is corrected only when an instance is made, once per instance, so reused
		// platforms are not scaled again.
		stageMapPlatform.OnNewPlatform();
		Transform obj = stageMapPlatform.aTransform;
		Vector3 localScale = obj.localScale;
		// Component-wise product: a scale of (1,1,1) with a correction of (0.5,1,2) becomes
		// (0.5,1,2).
		obj.localScale = new Vector3(localScale.x * GameConfig.get.aPlatformScaleCorrection.x, localScale.y * GameConfig.get.aPlatformScaleCorrection.y, localScale.z * GameConfig.get.aPlatformScaleCorrection.z);
		return stageMapPlatform;
	}

	public void DestroyPlatform(StageMapPlatform pStageMapPlatform)
	{
		// aAssetKey is set in OnCreatePlatform, so this overload needs a platform that has been
		// created. Prewarming passes the path explicitly instead.
		DestroyPlatform(pStageMapPlatform, pStageMapPlatform.aAssetKey.aAssetPath);
	}

	private void DestroyPlatform(StageMapPlatform pStageMapPlatform, string pAssetPath)
	{
		if (!mPoolingStackDictionary.TryGetValue(pAssetPath, out var value))
		{
			value = new Stack<StageMapPlatform>();
			mPoolingStackDictionary.Add(pAssetPath, value);
		}
		value.Push(pStageMapPlatform);
		// Callbacks are unhooked here, so the data platform stops driving a pooled instance.
		pStageMapPlatform.OnDestroyPlatform();
		((Component)pStageMapPlatform).gameObject.SetActive(false);
	}
}

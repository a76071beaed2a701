/*
 * Concrete StageMapPlatform whose three lifecycle overrides only call the base class and add
 * nothing of their own.
 */
using UnityEngine;

public class StageMapNormalPlatform : StageMapPlatform
{
	public override void OnNewPlatform()
	{
		base.OnNewPlatform();
	}

	public override void OnCreatePlatform(StageMap pMap, JumpMapPlatform pJumpMapPlatform)
	{
		base.OnCreatePlatform(pMap, pJumpMapPlatform);
	}

	public override void OnDestroyPlatform()
	{
		base.OnDestroyPlatform();
	}
}

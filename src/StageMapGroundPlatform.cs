/*
 * Ground platform view that adds nothing to StageMapPlatform; each lifecycle override only
 * forwards to the base implementation.
 */
using UnityEngine;

public class StageMapGroundPlatform : StageMapPlatform
{
    #region Unity API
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
	#endregion Unity API
}

/*
 * Conveyor platform view that shares the map's scrolling rail materials and copies the map's
 * roller rotation each frame. It uses the right-hand set when aConveyerSpeed is positive and the
 * left-hand set otherwise, including zero.
 */
using UnityEngine;

public class StageMapConveyerPlatform : StageMapPlatform
{
    public Renderer[] vRailRenderers;
    public Transform[] vRollerTransforms;

    #region Unity API
    public override void OnNewPlatform()
    {
        base.OnNewPlatform();
    }
    public override void OnCreatePlatform(StageMap pMap, JumpMapPlatform pJumpMapPlatform)
    {
        base.OnCreatePlatform(pMap, pJumpMapPlatform);

        Material lConveyerRailMaterial = (pJumpMapPlatform.aConveyerSpeed > 0) ? pMap.aRightConveyerMaterial : pMap.aLeftConveyerMaterial;

        // Renderers already using the chosen material are left as they are, and null entries are
        // skipped.
        for (int i = 0; i < vRailRenderers.Length; ++i)
        {
            if (vRailRenderers[i] != null && vRailRenderers[i].material != lConveyerRailMaterial)
            {
                vRailRenderers[i].material = lConveyerRailMaterial;
            }
        }
    }
    public override void OnDestroyPlatform()
    {
        base.OnDestroyPlatform();
    }

    void Update()
    {
        if (aJumpMapPlatform == null)
        {
            return;
        }

        // Every roller on the platform gets the same rotation, so all of them turn in step.
        for (int i = 0; i < vRollerTransforms.Length; ++i)
        {
            if (vRollerTransforms[i] != null)
            {
                vRollerTransforms[i].rotation = (aJumpMapPlatform.aConveyerSpeed > 0) ? aMap.aRightConveyerRollerRotation : aMap.aLeftConveyerRollerRotation;
            }
        }
    }
	#endregion Unity API
}

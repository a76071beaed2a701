/*
 * Pins particle systems to one tile of their texture sheet by writing that tile's fraction of the
 * sheet as the start frame.
 */
using UnityEngine;

/// <summary>
/// TileAnimationParticle
/// </summary>
public class TileAnimationParticle : MonoBehaviour
{
    public ParticleSystem vParticleSystem;
    public ParticleSystem[] vOtherParticleSystems;

    void Awake()
    {
        if (vParticleSystem == null) Logger.Log("vParticleSystem is empty - " + this);
    }

    public void UpdateTile(int pTileIdx)
    {
        var lTextureSheetAnimation = vParticleSystem.textureSheetAnimation;
        // A float total forces float division, e.g. tile 5 on a 4 × 4 sheet gives 5 / 16 = 0.3125
        // rather than 0.
        float lTotalTileCount = lTextureSheetAnimation.numTilesX * lTextureSheetAnimation.numTilesY;
        lTextureSheetAnimation.startFrame = pTileIdx / lTotalTileCount;
    }

    public void UpdateOtherTile(int pParticleSystemIndex, int pTileIdx)
    {
        // Indexes past the end of vOtherParticleSystems are ignored.
        if (vOtherParticleSystems.Length <= pParticleSystemIndex) return;
        var lTextureSheetAnimation = vOtherParticleSystems[pParticleSystemIndex].textureSheetAnimation;
        float lTotalTileCount = lTextureSheetAnimation.numTilesX * lTextureSheetAnimation.numTilesY;
        lTextureSheetAnimation.startFrame = pTileIdx / lTotalTileCount;
    }
}

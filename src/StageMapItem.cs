/*
 * View object for one jump map item, placed from its coordinates in thousandths. OnCreateItem
 * binds it to the map and sets the combo digit for ComboUp items. When the item's bottom platform
 * has a positive round trip time, it also starts a coroutine that follows the item's x each frame.
 */
using System.Collections;
using UnityEngine;

public class StageMapItem : MonoBehaviour
{
    public StageMapPlatform vBottomPlatform;
    public ParticleSystem vDigitParticleSystem;

    public Transform aTransform { get; private set; }
    public StageMap aMap { get; private set; }
    public int aJumpMapItemIdx { get; private set; }
    public JumpMapItemType aJumpMapItemType { get; private set; }

    #region Unity API
	    void Awake()
    {
        OnNewItem();
    }
    #endregion Unity API

    public virtual void OnNewItem()
    {
        ValidateTransform();
    }

    public virtual void OnCreateItem(StageMap pMap, JumpMapItem pJumpMapItem)
    {
        aMap = pMap;
        aJumpMapItemIdx = pJumpMapItem.aIdx;
        aJumpMapItemType = pJumpMapItem.aType;

        // Example: aCoordX 1500 and aCoordY 4200 put the item at x 1.5, y 4.2.
        aTransform.position = new Vector3(pJumpMapItem.aCoordX * 0.001f, pJumpMapItem.aCoordY * 0.001f, pMap.vItemZ);

        switch (pJumpMapItem.aType)
        {
            case JumpMapItemType.ComboUp:
            {
                if (vDigitParticleSystem == null)
                {
                    Logger.LogError("vDigitParticleSystem is empty - " + this);
                }
                else
                {
                    _UpdateDigit(pJumpMapItem.aComboUpCount);
                }
            }
            break;
        }

        if (pJumpMapItem.aBottomPlatform.aRoundTripTime > 0)
        {
            StartCoroutine(_UpdateMovingPlatform());
        }
    }

    public virtual void OnDestroyItem()
    {
        aMap = null;
    }

    public void ValidateTransform()
    {
        if (aTransform == null)
        {
            aTransform = transform;
        }
    }

    void _UpdateDigit(int pDigit)
    {
        ParticleSystem.TextureSheetAnimationModule lTextureSheetAnimation = vDigitParticleSystem.textureSheetAnimation;

        // startFrame is a fraction of the sheet. With 4 by 4 tiles, digit 3 gives (3 - 1) / 16 =
        // 0.125, the third tile, so digit 1 maps to the first tile.
        float lNumber = lTextureSheetAnimation.numTilesX * lTextureSheetAnimation.numTilesY;
        lTextureSheetAnimation.startFrame = (pDigit - 1f) / lNumber;
    }

    /// <summary>
    /// Looks the item up again by index from the map each frame, so x tracks the jump map's current
    /// value; only x is updated. It ends when the index is out of range or the entry is null.
    /// </summary>
    IEnumerator _UpdateMovingPlatform()
    {
        while (true)
        {
            if (aMap.aJumpMap.aItemList.Count <= aJumpMapItemIdx)
            {
                yield break;
            }

            JumpMapItem lJumpMapItem = aMap.aJumpMap.aItemList[aJumpMapItemIdx];
            if (lJumpMapItem == null)
            {
                yield break;
            }

            Vector3 lUpdatePosition = aTransform.position;
            lUpdatePosition.x = lJumpMapItem.aCoordX * 0.001f;
            aTransform.position = lUpdatePosition;

            yield return null;
        }
    }
}

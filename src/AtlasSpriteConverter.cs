/*
 * Remaps sprites on this object and all its children, inactive ones included, to same-named
 * sprites from the listed atlases. DoChaingeSprite visits each child's Image and the sprite fields
 * of ShopItem, PvpButtonUnder and ButtonMain components, and SetSprite looks each one up in
 * srcAtlas by name. A sprite with no match keeps its current value and is recorded in
 * missingSprites, which is emptied at the start of each run.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AtlasSpriteConverter : MonoBehaviour
{
    public List<SpAtlas> srcAtlas;
    /// <summary>
    /// Filled by SetMissingSprite with each sprite that no atlas has a name match for, without
    /// duplicates.
    /// </summary>
    public List<Sprite> missingSprites;
    public int atlasIndex;

    public void DoChaingeSprite()
    {
        missingSprites.Clear();

        // Passing true includes inactive children, and the array also holds this object's own
        // Transform, so its components are remapped too.
        Transform[] childs = this.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in childs)
        {
            Image img = child.GetComponent<Image>();
            ButtonMain btn = child.GetComponent<ButtonMain>();
            PvpButtonUnder btn2 = child.GetComponent<PvpButtonUnder>();
            ShopItem sho = child.GetComponent<ShopItem>();
            if(sho != null)
            {
                // A field is replaced only when a same-named atlas sprite exists, so an unmatched
                // field keeps its sprite; the lookup runs twice per field, once for the test and
                // once for the assignment.
                if(sho.vItemBg.vBG_01 != null && SetSprite(sho.vItemBg.vBG_01) != null)
                {
                    sho.vItemBg.vBG_01 = SetSprite(sho.vItemBg.vBG_01);
                }
                if (sho.vItemBg.vBG_02 != null && SetSprite(sho.vItemBg.vBG_02) != null)
                {
                    sho.vItemBg.vBG_02 = SetSprite(sho.vItemBg.vBG_02);
                }
                if (sho.vItemBg.vBG_03 != null && SetSprite(sho.vItemBg.vBG_03) != null)
                {
                    sho.vItemBg.vBG_03 = SetSprite(sho.vItemBg.vBG_03);
                }
                if (sho.vItemBg.vBG_04 != null && SetSprite(sho.vItemBg.vBG_04) != null)
                {
                    sho.vItemBg.vBG_04 = SetSprite(sho.vItemBg.vBG_04);
                }
                if (sho.vItemBottom.vIconDiamond != null && SetSprite(sho.vItemBottom.vIconDiamond) != null)
                {
                    sho.vItemBottom.vIconDiamond = SetSprite(sho.vItemBottom.vIconDiamond);
                }
                if (sho.vItemBottom.vIconGold != null && SetSprite(sho.vItemBottom.vIconGold) != null)
                {
                    sho.vItemBottom.vIconGold = SetSprite(sho.vItemBottom.vIconGold);
                }
            }
            if(btn2 != null)
            {
                if(btn2.activeSrc != null && SetSprite(btn2.activeSrc) != null)
                {
                    btn2.activeSrc = SetSprite(btn2.activeSrc);
                }
                if (btn2.deactiveSrc != null && SetSprite(btn2.deactiveSrc) != null)
                {
                    btn2.deactiveSrc = SetSprite(btn2.deactiveSrc);
                }
            }
            if(btn != null)
            {
                if (btn.vDisableImg != null && SetSprite(btn.vDisableImg) != null)
                {
                    btn.vDisableImg = SetSprite(btn.vDisableImg);
                }
                if (btn.vHoverImg != null && SetSprite(btn.vHoverImg) != null)
                {
                    btn.vHoverImg = SetSprite(btn.vHoverImg);
                }
                if (btn.vNormalImg != null && SetSprite(btn.vNormalImg) != null)
                {
                    btn.vNormalImg = SetSprite(btn.vNormalImg);
                }
                if (btn.vPressImg != null && SetSprite(btn.vPressImg) != null)
                {
                    btn.vPressImg = SetSprite(btn.vPressImg);
                }
            }
            // Handled after the component fields, so an object carrying both an Image and one of
            // those components gets both remapped.
            if (img != null && img.sprite != null && SetSprite(img.sprite) != null)
            {
                img.sprite = SetSprite(img.sprite);
            }
        }
    }

    public void DoAddAtlas()
    {
        for (int i = 0; i < missingSprites.Count; i++)
        {
        }
    }

    private Sprite SetSprite(Sprite src)
    {
        Sprite result = null;
        // Atlases are searched in list order and the first name match wins: if atlas 0 and atlas 1
        // both hold a sprite with the same name, atlas 0's sprite is returned.
        for (int atlasListIndex = 0; atlasListIndex < srcAtlas.Count; atlasListIndex++)
        {
            for (int spriteIndex = 0; spriteIndex < srcAtlas[atlasListIndex].Sprites.Count; spriteIndex++)
            {
                if(srcAtlas[atlasListIndex].Sprites[spriteIndex].name == src.name)
                {
                    result = srcAtlas[atlasListIndex].Sprites[spriteIndex];
                    return result;
                }
            }
        }

        // Reached only when no atlas has a sprite with src's name.
        SetMissingSprite(src);
        return null;
    }

    private void SetMissingSprite(Sprite src)
    {
        // SetSprite can run several times for the same sprite in one pass, so this check keeps
        // each sprite in the list once.
        if (missingSprites.Contains(src) == false)
        {
            missingSprites.Add(src);
        }
    }
}

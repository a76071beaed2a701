/*
 * Swaps sprite references under this object for same-named sprites loaded from Resources.
 * GetSpritePath indexes every Sprite that Resources.LoadAll returns into spriteDic and
 * spriteDicBack by name. DoChaingeSprite then walks the child transforms and replaces the sprites
 * held by Image, ShopItem, PvpButtonUnder and ButtonMain components through SetSprite.
 * GetSpritePath has to run first: with empty dictionaries SetSprite finds nothing, and every
 * reference stays as it was. ExecuteInEditMode lets both public methods run on a scene in the
 * editor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
[ExecuteInEditMode]
public class AtlasConverter : MonoBehaviour {

    public Dictionary<string, Sprite> spriteDic = new Dictionary<string, Sprite>();
    public Dictionary<string, Sprite> spriteDicBack = new Dictionary<string, Sprite>();

    public List<SpAtlas> srcAtlas;
    /// <summary>
    /// Filled by SetMissingSprite, which adds a sprite only once.
    /// </summary>
    public List<Sprite> missingSprites;

    public int atlasIndex;

    public List<Sprite> getSprites;
    

    public void GetSpritePath()
    {
        // Both dictionaries are cleared first, so a repeated call rebuilds the index from the
        // current load instead of keeping names from an earlier run.
        spriteDic.Clear();
        spriteDicBack.Clear();
        object[] objects = Resources.LoadAll(string.Empty);

        foreach(object o in objects)
        {
            // Loaded objects that are not sprites fail the as-cast and are skipped.
            Sprite sprite = o as Sprite;
            if(sprite != null)
            {
                // The first sprite found with a name goes into spriteDic and the second into
                // spriteDicBack. Any further sprite with the same name is ignored, because that
                // key is already in spriteDicBack.
                if( spriteDic.ContainsKey(sprite.name) )
                {
                    if (!spriteDicBack.ContainsKey(sprite.name)) spriteDicBack.Add(sprite.name, sprite);
                }
                else
                {
                    spriteDic.Add(sprite.name, sprite);
                }
            }
        }
        
    }

    public void DoChaingeSprite()
    {
        // Passing true includes inactive objects and this object itself, so disabled panels are
        // converted too.
        Transform[] trs = this.GetComponentsInChildren<Transform>(true);

        for (int i = 0; i < trs.Length; ++i )
        {
            Image lImg = trs[i].GetComponent<Image>();
            ButtonMain lBtnMain = trs[i].GetComponent<ButtonMain>();
            ShopItem lShopItem = trs[i].GetComponent<ShopItem>();
            PvpButtonUnder lPvpBtnUnder = trs[i].GetComponent<PvpButtonUnder>();

            // A transform may carry several of these components, and each is handled on its own. A
            // reference is replaced only when SetSprite finds a match, so sprites with no
            // same-named entry keep their current value.
            if (null != lShopItem)
            {
                if (lShopItem.vItemBg.vBG_01 != null && 
                    SetSprite(lShopItem.vItemBg.vBG_01) != null)
                {
                    lShopItem.vItemBg.vBG_01 = SetSprite(lShopItem.vItemBg.vBG_01);
                }
                if (lShopItem.vItemBg.vBG_02 != null &&
                    SetSprite(lShopItem.vItemBg.vBG_02) != null)
                {
                    lShopItem.vItemBg.vBG_02 = SetSprite(lShopItem.vItemBg.vBG_02);
                }
                if (lShopItem.vItemBg.vBG_03 != null &&
                    SetSprite(lShopItem.vItemBg.vBG_03) != null)
                {
                    lShopItem.vItemBg.vBG_03 = SetSprite(lShopItem.vItemBg.vBG_03);
                }
                if (lShopItem.vItemBg.vBG_04 != null &&
                    SetSprite(lShopItem.vItemBg.vBG_04) != null)
                {
                    lShopItem.vItemBg.vBG_04 = SetSprite(lShopItem.vItemBg.vBG_04);
                }
                if (lShopItem.vItemBottom.vIconDiamond != null &&
                    SetSprite(lShopItem.vItemBottom.vIconDiamond) != null)
                {
                    lShopItem.vItemBottom.vIconDiamond = SetSprite(lShopItem.vItemBottom.vIconDiamond);
                }
                if (lShopItem.vItemBottom.vIconGold != null &&
                    SetSprite(lShopItem.vItemBottom.vIconGold) != null)
                {
                    lShopItem.vItemBottom.vIconGold = SetSprite(lShopItem.vItemBottom.vIconGold);
                }
            }

            if (null != lPvpBtnUnder)
            {
                if (lPvpBtnUnder.activeSrc != null &&
                    SetSprite(lPvpBtnUnder.activeSrc) != null)
                {
                    lPvpBtnUnder.activeSrc = SetSprite(lPvpBtnUnder.activeSrc);
                }
                if (lPvpBtnUnder.deactiveSrc != null &&
                    SetSprite(lPvpBtnUnder.deactiveSrc) != null)
                {
                    lPvpBtnUnder.deactiveSrc = SetSprite(lPvpBtnUnder.deactiveSrc);
                }
            }

            if (null != lBtnMain)
            {
                if (lBtnMain.vDisableImg != null &&
                    SetSprite(lBtnMain.vDisableImg) != null)
                {
                    lBtnMain.vDisableImg = SetSprite(lBtnMain.vDisableImg);
                }
                if (lBtnMain.vHoverImg != null &&
                    SetSprite(lBtnMain.vHoverImg) != null)
                {
                    lBtnMain.vHoverImg = SetSprite(lBtnMain.vHoverImg);
                }
                if (lBtnMain.vNormalImg != null &&
                    SetSprite(lBtnMain.vNormalImg) != null)
                {
                    lBtnMain.vNormalImg = SetSprite(lBtnMain.vNormalImg);
                }
                if (lBtnMain.vPressImg != null &&
                    SetSprite(lBtnMain.vPressImg) != null)
                {
                    lBtnMain.vPressImg = SetSprite(lBtnMain.vPressImg);
                }
            }

            // This check also runs for objects that carry ButtonMain, ShopItem or PvpButtonUnder,
            // so their displayed sprite is swapped alongside the stored state sprites.
            if ( null != lImg && lImg.sprite != null &&
                SetSprite(lImg.sprite) != null )
            {
                lImg.sprite = SetSprite(lImg.sprite);
            }
        }
    }

    public void DoAddAtlas()
    {
        for (int i = 0; i < missingSprites.Count; ++i )
        {
        }
    }

    /// <summary>
    /// Looks up by name only and prefers spriteDicBack. If two sprites named btn were loaded, the
    /// one returned second by Resources.LoadAll is used; if only one was loaded, that one is used;
    /// with no match it returns null. src must not be null because its name is read, and every
    /// caller checks that first.
    /// </summary>
    private Sprite SetSprite(Sprite src)
    {
        Sprite target = null;

        if( spriteDicBack.ContainsKey(src.name) )
        {
            target = spriteDicBack[src.name];
            return target;
        }
        if (spriteDic.ContainsKey(src.name))
        {
            target = spriteDic[src.name];
        }

        return target;
    }

    private void SetMissingSprite(Sprite src)
    {
        if (!missingSprites.Contains(src))
        {
            missingSprites.Add(src);
        }
    }
}

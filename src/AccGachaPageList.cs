/*
 * Builds the gacha page list at Start, adding one AccGachaListItem child for every page in the
 * page table whose aIsOn flag is set. All rows share one serialized sprite manager, which finds
 * banner backgrounds by sprite name and finds cost and button sprites by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccGachaPageList : MonoBehaviour {

	public GameObject vListItemPrefab;
	public SpriteResouceManager vSpriteResourceMgr;

	void Start()
	{
        List<JumpAccGachaPage> aGachaPageList = CSVTableSingleton<JumpAccGachaPageTable>.@get.aAccGachaPageList;

        for (int i = 0; i < aGachaPageList.Count; i++) {
			if (!aGachaPageList [i].aIsOn)
				continue;
			GameObject listItemObj = ObjectUtil.AddChildMaintainLocalTran (transform, vListItemPrefab);

			// The list item prefab must carry an AccGachaListItem component.
			AccGachaListItem accGachaListItem = listItemObj.GetComponent<AccGachaListItem> ();

            accGachaListItem.SetGachaPage (aGachaPageList [i], vSpriteResourceMgr);
		}
	}

    [System.Serializable]
    public class SpriteResouceManager
    {
        public Sprite[] vInnerBgSprites;
        public Sprite[] vCostSprites;
        public Sprite[] vButtonSprites;

        /// <summary>
        /// Does a linear search by sprite name and returns the first match, or null when no sprite
        /// has the banner name.
        /// </summary>
        public Sprite GetInnerBgSprite(string pBannerName)
        {
            for (int i = 0; i < vInnerBgSprites.Length; i++) {
                if (vInnerBgSprites [i].name == pBannerName) {
                    return vInnerBgSprites [i];
                }
            }
            return null;
        }

        public Sprite GetCostSprite(int pCostType)
        {
            // The cost type is used directly as the array index.
            return vCostSprites [pCostType];
        }

        public Sprite GetButtonSprite(int pCostType, bool pIsOver)
        {
            // Stores two sprites per cost type, with the normal one at the even index and the over
            // one at the odd index. For example, cost type 2 with pIsOver set gives index 5.
            return vButtonSprites [(pCostType * 2) + (pIsOver == false ? 0 : 1)];
        }
    }
}

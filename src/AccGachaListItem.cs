/*
 * Fills one accessory gacha list row from a page spec: localized title and description, one button
 * per page button entry, the banner background, an optional sale label, and a probability button
 * that is shown only for Korean. When the row is enabled, a delayed coroutine checks whether the
 * player can afford the first qualifying diamond draw. If they cannot, it opens the diamond
 * special offer. SetGachaPage has to run within that delay, because the check reads the stored
 * page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
        
public class AccGachaListItem : MonoBehaviour
{
    public Text vTitle;
    public Text vDesc;
    public AccGachaButton[] vGachaButtons;
    public Image vInnerBgImg;
    public GameObject vSale;
    public Text vSaleText;
    public GameObject vGachaProbButton;

    /// <summary>
    /// Set by SetGachaPage and read again later by OnClickGachaProb and _CheckSpecialOffer.
    /// </summary>
    private JumpAccGachaPage mAccGachaPage = null;

    public void SetGachaPage(JumpAccGachaPage pGachaPage, AccGachaPageList.SpriteResouceManager pSpriteResourceMgr)
    {
        mAccGachaPage = pGachaPage;

        vTitle.text = LocalizingTable.@get.GetLocalizingText(mAccGachaPage.aTitleKey);
        vDesc.text = LocalizingTable.@get.GetLocalizingText(mAccGachaPage.aDescKey);

        // Assumes vGachaButtons has at least as many entries as the page has buttons; any extra UI
        // buttons are left untouched.
        for (int i = 0; i < mAccGachaPage.aButtons.Length; i ++) {
            vGachaButtons [i].SetGachaButton (mAccGachaPage.aButtons [i], pSpriteResourceMgr);
            vInnerBgImg.sprite = pSpriteResourceMgr.GetInnerBgSprite (mAccGachaPage.aBanner);
        }

        // A discount of 0 or less hides the sale badge. A positive value, such as 20, fills the
        // {0} placeholder of the localized sale text.
        if (pGachaPage.aDiscount > 0)
        {
            vSale.SetActive (true);
            vSaleText.text = string.Format (LocalizingTable.@get.GetLocalizingText("Accessory_Gacha_Sale"), pGachaPage.aDiscount);
        }
        else
        {
            vSale.SetActive (false);
        }

        string language = LocalizingTable.GetLocalizingLanguage();
        // Compares the current language string with the Korean enum name, so the button is visible
        // for that language alone.
        vGachaProbButton.SetActive(language == LocalizingLanguage.Korean.ToString());
    }

    public void OnClickGachaProb()
    {
        GachaProbabilityPopup popup = ObjectUtil.InstantiateComponentObject<GachaProbabilityPopup>("Prefabs0/Popup/Popup_GachaProbability");
        if (popup != null) {
            // Nothing happens if the popup prefab could not be instantiated.
            popup.Init (mAccGachaPage.aIndex);
        }
    }

    void OnEnable()
    {
        StartCoroutine(_CheckSpecialOffer());
    }

    private IEnumerator _CheckSpecialOffer ()
    {
        // Waits 0.3 s before checking, so the page must be assigned by then.
        yield return new WaitForSeconds (0.3F);

        // The offer check runs only when the tutorial is cleared and GetTutorialClearInfo(10000)
        // is true.
        if (GameManager.main.vUserData.IsClearTutorial() && GameManager.main.vUserData.GetTutorialClearInfo(10000))
        {
            GameShopData.SpecialOfferView views = GameManager.main.vGameShopData.GetSpecialOfferView (GameShopData.E_SPECIAL_OFFER_TYPE.Diamond);

            for (int i = 0; i < mAccGachaPage.aButtons.Length; i++)
            {
                JumpAccGachaSpec gachaSpec = CSVTableSingleton<JumpAccGachaSpecTable>.@get.GetSpec (mAccGachaPage.aButtons [i].aGachaIndex);
                // A button qualifies when its spec draws at least 10 items, costs diamonds, the
                // diamond offer view exists and can be shown, and the server is not the review
                // server.
                if (gachaSpec.aGachaCount >= 10 
                    && gachaSpec.aCostType == GiftItem.GIFT_TYPE.DIAMOND 
                    && views != null && views.aCanView && !GameManager.main.aIsReviewServer
                ) {
                    // The offer opens only if total cash is below that draw's cost.
                    if (GameManager.main.vUserData.aTotalCash < gachaSpec.aCostValue) {
                        PVPLobbyMgr.sMain.OnClickSpecialOffer (GameShopData.E_SPECIAL_OFFER_TYPE.Diamond);
                    }

                    // Stops at the first qualifying button, so at most one offer is considered
                    // each time the row is enabled.
                    break;
                }
            }
        }
    }
} // end class AccGachaListItem

/*
 * Shows a purchase popup for a gold or diamond pack from the lobby shop. Init fills the name,
 * icon, amount, price and effect, decides availability, and builds one response delegate that both
 * purchase paths share. OnClickPurchase sends cash-priced items through the vBribevelPlus store
 * purchase and then Request_BuyDRAREBEXInApp, and all other items through Request_BuyShopItem. On
 * success the store transaction is finished where needed, the result goes to LobbyMenuShop, and a
 * reward effect plays before a delayed close. Init must receive a non-null LobbyMenuShop before
 * any click, since the popup uses it directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CombatJson;

public class PurchaseGoldDiaPopup : PopUpManagerObject
{
    public Text vTextItemName = null;
    public Image vIconReward = null;
    public Text vTextAmount = null;
    public Image vIconPrice = null;
    public Text vTextPrice = null;
    public GameObject vFxShopItemGold = null;
    public GameObject vFxShopItemDiamond = null;
    public Sprite vIconPriceGold = null;
    public Sprite vIconPriceDiamond = null;
    public Button vPurchaseButton = null;
    public AudioClip vOpenSound = null;

    public Color32 aDisableColor { get; private set; }
    /// <summary>
    /// Applied to the amount text for every item type other than gold.
    /// </summary>
    public Color32 aDiaAmountColor { get; private set; }
    public GameShopData.ShopItem aShopItem { get; private set; }
    public bool aIsPurchasing { get; private set; }
    public LobbyMenuShop aLobbyMenuShop { get; private set; }
    public bool aIsAvailable { get; private set; }

    /// <summary>
    /// Built in Init and shared by the store and the direct-buy requests.
    /// </summary>
    public GameNetworkProtocol.OnResponseDelegate aOnResponseDelegate { get; private set; }
    /// <summary>
    /// Raw store result string, saved only when the store reports success. The response delegate
    /// parses it to finish the transaction.
    /// </summary>
    public string aInAppInfo { get; private set; }

    private void Awake()
    {
        if (vTextItemName == null) { Logger.LogError("vTextItemName is empty - " + this); }
        if (vIconReward == null) { Logger.LogError("vIconReward is empty - " + this); }
        if (vTextAmount == null) { Logger.LogError("vTextAmount is empty - " + this); }
        if (vIconPrice == null) { Logger.LogError("vIconPrice is empty - " + this); }
        if (vTextPrice == null) { Logger.LogError("vTextPrice is empty - " + this); }
        if (vFxShopItemGold == null) { Logger.LogError("vFxShopItemGold is empty - " + this); }
        if (vFxShopItemDiamond == null) { Logger.LogError("vFxShopItemDiamond is empty - " + this); }
        if (vOpenSound == null) { Logger.LogError("vOpenSound is empty - " + this); }

        aDisableColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_COIN_RED);
        aDiaAmountColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_COIN_BLUE);

        aIsPurchasing = false;
        aIsAvailable = true;
    }

    private void Start()
    {
        ;
    }

    private void Update()
    {
        ;
    }

    /// <summary>
    /// Resets the purchase guard and the shop's popup flag before the base class closes the popup.
    /// </summary>
    public override void OnClickDestroy()
    {
        aIsPurchasing = false;
        aLobbyMenuShop.aIsShowPopup = false;
        base.OnClickDestroy();
    }

    public void OnClickPurchase()
    {
        Logger.Log("OnClickPurchase() - " + this);

        // Unlike the character popup, cash items never become unavailable here. Only unaffordable
        // gold or diamond prices reach this branch.
        if (!aIsAvailable)
        {
            OnClickDestroy();
            aLobbyMenuShop.OpenGotoShopPopup();
            return;
        }
        if (aIsPurchasing == true)
            return;

        aIsPurchasing = true;
        vPurchaseButton.enabled = false;

        // For free items the price text outlines turn gray once the purchase starts.
        if(aShopItem.aPrice <= 0)
        {
            foreach (Outline vOutline in vTextPrice.gameObject.GetComponentsInChildren<Outline>())
                vOutline.effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_OUTLINE_GRAY);
        }

        if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash)
            _RequestDRAREBEXPurchase();
        else
            _RequestBuyShopItem();
    }

    public void Init(GameShopData.ShopItem pShopItem, LobbyMenuShop pLobbyMenuShop)
    {
        aShopItem = pShopItem;
        aLobbyMenuShop = pLobbyMenuShop;

        vTextItemName.GetComponent<LocalizingText>().aKey = aShopItem.aItemNameTextCode;

        vIconReward.sprite = Spawner.sGetShopIcon(aShopItem.aJumpShopItemSpec.aItemIconCode);

        if (aShopItem.aShopItemType != GameShopData.E_SHOP_ITEM_TYPE.Gold)
        {
            vTextAmount.color = aDiaAmountColor;
        }
        // Only one of the two effects is active: gold items show the gold effect, and every other
        // type shows the diamond effect.
        vFxShopItemGold.SetActive(aShopItem.aShopItemType == GameShopData.E_SHOP_ITEM_TYPE.Gold);
        vFxShopItemDiamond.SetActive(aShopItem.aShopItemType != GameShopData.E_SHOP_ITEM_TYPE.Gold);

        vTextAmount.text = "+" + StringBuilderUtil.get.GetNumberComma(aShopItem.aItemKind1Count);
        vTextPrice.text = StringBuilderUtil.get.GetNumberComma(aShopItem.aPrice);

        if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash)
        {
            vIconPrice.gameObject.SetActive(false);
            vTextPrice.alignment = TextAnchor.MiddleCenter;
            // For cash items the store's price string for the product key replaces the numeric
            // price.
            vTextPrice.text = GameManager.main.vBribevelPlus.GetPrice(aShopItem.aStoreProductKey);
        }
        else if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.DIAMOND)
        {
            vIconPrice.sprite = vIconPriceDiamond;
            if (GameManager.main.vUserData.aTotalCash < aShopItem.aPrice)
            {
                aIsAvailable = false;
            }
        }
        else
        {
            vIconPrice.sprite = vIconPriceGold;
            if (GameManager.main.vUserData.aGold < aShopItem.aPrice)
            {
                aIsAvailable = false;
            }
        }

        // A price of zero or below makes the item available and shows the localized free label,
        // whatever the pay type.
        if (aShopItem.aPrice <= 0)
        {
            aIsAvailable = true;
            vIconPrice.gameObject.SetActive(false);
            vTextPrice.alignment = TextAnchor.MiddleCenter;
            vTextPrice.text = LocalizingTable.get.GetLocalizingText("Purchase_Price_Free");
        }

        if (!aIsAvailable)
        {
            vTextPrice.color = aDisableColor;
        }

        aOnResponseDelegate = delegate (int pError, object pResult)
        {
            Dictionary<string, System.Object> vResponseError = (Dictionary<string, System.Object>)pResult;

            if (pError == 0)
            {
                // Only cash purchases with saved store info finish the store transaction and
                // report the purchase. The reported price is aPrice as text.
                if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash && !string.IsNullOrEmpty(aInAppInfo))
                {
                    JSONObject vInAppInfo = new JSONObject(aInAppInfo);
                    GameManager.main.vBribevelPlus.FinishPurchase(vInAppInfo.GetField("transaction_id").s, vInAppInfo.GetField("pay_id").s);

                    string vProductID = vInAppInfo.GetField("store_product_id").s;
                    AppsFlyerTrackerCallbacks.main.TrackPurchaseEvent(vProductID, aShopItem.aPrice.ToString());
                }

                // An aItem1Kind of 0 reads gold, and anything else reads total cash. The value is
                // taken before OnRecvPurchaseResult receives the response and becomes the effect's
                // starting amount.
                int vFreeRewardAmount = (int)aShopItem.aJumpShopItemSpec.aItem1Kind == 0 ? GameManager.main.vUserData.aGold : GameManager.main.vUserData.aTotalCash;
                aLobbyMenuShop.OnRecvPurchaseResult(aShopItem, vResponseError);

                // Caps the effect at 30 pieces: 1000 gold gives 30, and 12 gives 12.
                int vRewardCount = Mathf.Min(30, aShopItem.aItemKind1Count);
                RewardEffect.ShowRewardffect(vFreeRewardAmount, vRewardCount, (int)aShopItem.aJumpShopItemSpec.aItem1Kind);
                StartCoroutine(_CompleteReward());
            }
            else
            {
                OnClickDestroy();

                // For 8008 the stored store transaction is also finished before the failure is
                // reported.
                if (pError == 8008)
                {
                    JSONObject vInAppInfo = new JSONObject(aInAppInfo);
                    GameManager.main.vBribevelPlus.FinishPurchase(vInAppInfo.GetField("transaction_id").s, vInAppInfo.GetField("pay_id").s);
                }

                // These four codes go to the shop's PurchaseFail. Any other code shows a generic
                // box containing the code.
                if (pError == 8002 || pError == 8004 ||
                    pError == 8007 || pError == 8008)
                {
                    aLobbyMenuShop.PurchaseFail();
                }
                else
                {
                    CommonPopup.MessageBox("code : [ " + pError + "]", "Popup_UnKnown_Error", UIPopupState.OK, UIPopupImageList.WARNING, null, delegate (UIPopupState state)
                    {
                        Logger.Log("purchase failed - err - " + pError);
                    }, null);
                }
            }
        };

        StartCoroutine(PlayOpenSound());
    }

    public IEnumerator PlayOpenSound()
    {
        yield return new WaitForSeconds(0.25f);
        SoundManager.main.PlayFx(vOpenSound);
    }

    /// <summary>
    /// Waits 1.4 seconds so the reward effect can play, then refreshes the shop and closes the
    /// popup.
    /// </summary>
    private IEnumerator _CompleteReward()
    {
        yield return new WaitForSeconds(1.4f);

        aLobbyMenuShop.RefreshShopInfo();
        OnClickDestroy();
    }

    private void _RequestBuyShopItem()
    {
        GameManager.main.vHttpNetwork.Request_BuyShopItem
            (
                (int)aShopItem.aShopCategory,
                (int)aShopItem.aShopItemType,
                aShopItem.aShopItemIndex,
                aShopItem.aItemKind1Count,
                aShopItem.aPrice,
                aOnResponseDelegate
            );
    }

    /// <summary>
    /// The payload is built from the same fields that Request_BuyShopItem sends and is handed to
    /// the store purchase.
    /// </summary>
    private void _RequestDRAREBEXPurchase()
    {
        string vUserPayload = GameManager.main.vGameShopData.GetUserPayLoad
                              (
                                (int)aShopItem.aShopCategory,
                                (int)aShopItem.aShopItemType,
                                aShopItem.aShopItemIndex,
                                aShopItem.aItemKind1Count,
                                aShopItem.aPrice
                              );

        GameManager.main.vBribevelPlus.Purchase(aShopItem.aStoreProductKey, vUserPayload, delegate (int pResponseCode, string pStoreProductKey, string pResultValue)
        {
            // If the product key the store returns differs from the requested one, the popup
            // closes and no server request is made.
            if (!pStoreProductKey.Equals(aShopItem.aStoreProductKey))
            {
                OnClickDestroy();

                CommonPopup.MessageBox("not matched store key", "Popup_UnKnown_Error", UIPopupState.OK, UIPopupImageList.WARNING, null, delegate (UIPopupState state)
                {
                    Logger.Log("store key - " + aShopItem.aStoreProductKey + " - return store key - " + pStoreProductKey);
                }, null);

                return;
            }

            // A response code of 0 keeps the store result and forwards it to the server, which
            // answers through aOnResponseDelegate.
            if (pResponseCode == 0)
            {
                aInAppInfo = pResultValue;
                GameManager.main.vHttpNetwork.Request_BuyDRAREBEXInApp(pResultValue, aOnResponseDelegate);
            }
            else
            {
                JSONObject vResultData = new JSONObject(pResultValue);
                int vResultCode = 999;
                // A result_code of 20000 picks the cancel message. Any other value, including an
                // unparsable one, for which TryParse yields 0, keeps the failure message.
                int.TryParse(vResultData.GetField("result_code").s, out vResultCode);

                string vTitle = "결제가 실패했습니다.";
                string vPrimaryKey = "Popup_IAB_Fail";
                if (vResultCode == 20000)
                {
                    vTitle = "결제가 취소되었습니다.";
                    vPrimaryKey = "Popup_IAB_Cancel";
                }

                OnClickDestroy();
                CommonPopup.MessageBox(vTitle, vPrimaryKey, UIPopupState.OK, UIPopupImageList.WARNING, null, null, null, null);
            }
        });
    }
}

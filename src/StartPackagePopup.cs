/*
 * Shows a single start-package shop item and buys it through a store purchase followed by a server
 * confirmation. Init must run before any purchase. It fills the banner, discount, reward amount
 * and price, and builds aOnResponseDelegate, which the server requests use as their callback.
 * aIsPurchasing blocks repeat clicks and is reset by OnClickDestroy, which every failure path
 * calls, closing the popup. On success the reward is applied, and a coroutine waits 1.4 seconds
 * before refreshing the lobby's start package and closing.
 */
using System.Collections.Generic;
using CombatJson;
using UnityEngine.UI;

public class StartPackagePopup : PopUpManagerObject
{
    public Image vBannerPackage;
    public Text vTextDiscount;
    public Text vTextAmount;
    public Text vTextPrice;

    public GameShopData.ShopItem aShopItem { get; private set; }
    public PVPLobbyMgr aPvpLobbyMgr { get; private set; }
    public bool aIsPurchasing { get; private set; }
    public GameNetworkProtocol.OnResponseDelegate aOnResponseDelegate { get; private set; }

    public string aInAppInfo { get; private set; }

    private void Awake()
    {
        if (vBannerPackage == null) Logger.LogError("vBannerPackage is empty - " + this);
        if (vTextDiscount == null) Logger.LogError("vTextDiscount is empty - " + this);
        if (vTextAmount == null) Logger.LogError("vTextAmount is empty - " + this);
        if (vTextPrice == null) Logger.LogError("vTextPrice is empty - " + this);

        aIsPurchasing = false;
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    public override void OnClickDestroy()
    {
        // The flag is reset before the base call closes the popup.
        aIsPurchasing = false;
        base.OnClickDestroy();
    }

    public void OnClickPurchase()
    {
        Logger.Log("OnClickPurchase() - " + this);

        if (aIsPurchasing) return;
        aIsPurchasing = true;

        _RequestDRAREBEXPurchase();
    }

    public void Init(GameShopData.ShopItem pShopItem, PVPLobbyMgr pPvpLobbyMgr)
    {
        aShopItem = pShopItem;
        aPvpLobbyMgr = pPvpLobbyMgr;

        vBannerPackage.sprite = Spawner.sGetShopIcon(aShopItem.aJumpShopItemSpec.aItemIconCode);
        // Literal backslash-n sequences in the discount text become real line breaks.
        vTextDiscount.text = aShopItem.aDisplayDisCount.Replace("\\n", "\n");

        // The reward amount text comes from JumpRandomBoxView for this item index and its current
        // buy count.
        vTextAmount.text = JumpRandomBoxView.get.GetInfo(aShopItem.aShopItemIndex, aShopItem.aCurrentBuyCount).aRewardGoldString;
        vTextPrice.text = GameManager.main.vBribevelPlus.GetPrice(aShopItem.aStoreProductKey);

        // The delegate reads the aShopItem and aInAppInfo properties when the response arrives,
        // not at Init. This means the stored store result from a later purchase is the one used.
        aOnResponseDelegate = (pError, pResult) =>
        {
            Dictionary<string, object> lResultData = (Dictionary<string, object>)pResult;
            if (pError == 0)
            {
                if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash && !string.IsNullOrEmpty(aInAppInfo))
                {
                    JSONObject lJSONObject = new JSONObject(aInAppInfo);

                    GameManager.main.vBribevelPlus.FinishPurchase(lJSONObject.GetField("transaction_id").s, lJSONObject.GetField("pay_id").s);

                    string id = lJSONObject.GetField("store_product_id").s;
                    AppsFlyerTrackerCallbacks.main.TrackPurchaseEvent(id, aShopItem.aPrice.ToString());
                }

                OnRecvPurchaseResult(aShopItem, lResultData);
            }
            else
            {
                // On any server error the popup closes first, then the message box is shown.
                OnClickDestroy();

                // These three codes get the purchase-failed message. Other codes show their number
                // in an unknown-error box.
                if (pError == 8002 ||
                    pError == 8004 ||
                    pError == 8007)
                {
                    CommonPopup.MessageBox("결제가 실패했습니다.",
                        "Popup_IAB_Fail", UIPopupState.OK, UIPopupImageList.WARNING, null,
                        state => { });
                }
                else
                {
                    CommonPopup.MessageBox("code : [ " + pError + "]",
                        "Popup_UnKnown_Error", UIPopupState.OK, UIPopupImageList.WARNING, null,
                        state => Logger.Log("purchase failed - err - " + pError));
                }
            }
        };
    }

    private System.Collections.IEnumerator _CompleteReward()
    {
        // WaitForSeconds uses scaled time. If the popup is destroyed first, Unity stops the
        // coroutine and the lobby refresh is skipped.
        yield return new UnityEngine.WaitForSeconds(1.4f);

        aPvpLobbyMgr.RefreshStartPackage();
        OnClickDestroy();
    }

    private void _RequestBuyShopItem()
    {
        GameManager.main.vHttpNetwork.Request_BuyShopItem(
            (int)aShopItem.aShopCategory, (int)aShopItem.aShopItemType, aShopItem.aShopItemIndex,
            aShopItem.aItemKind1Count, aShopItem.aPrice, aOnResponseDelegate);
    }

    private void _RequestDRAREBEXPurchase()
    {
        string lUserPayLoad = GameManager.main.vGameShopData.GetUserPayLoad(
            (int)aShopItem.aShopCategory, (int)aShopItem.aShopItemType,
            aShopItem.aShopItemIndex, aShopItem.aItemKind1Count, aShopItem.aPrice);

        GameManager.main.vBribevelPlus.Purchase(aShopItem.aStoreProductKey, lUserPayLoad,
            (pResponseCode, pStoreProductKey, pResultValue) =>
            {
                // If the store reports a different product key, the popup closes and an error box
                // logs both keys from its callback.
                if (!pStoreProductKey.Equals(aShopItem.aStoreProductKey))
                {
                    OnClickDestroy();

                    CommonPopup.MessageBox(
                        "not matched store key",
                        "Popup_UnKnown_Error",
                        UIPopupState.OK,
                        UIPopupImageList.WARNING,
                        null,
                        state =>
                        {
                            Logger.Log("store key - " + aShopItem.aStoreProductKey + " - return store key - " + pStoreProductKey);
                        }
                    );

                    return;
                }

                if (pResponseCode == 0)
                {
                    // Stored before the server request so that the response delegate can finish
                    // the store transaction.
                    aInAppInfo = pResultValue;
                    GameManager.main.vHttpNetwork.Request_BuyDRAREBEXInApp(pResultValue, aOnResponseDelegate);
                }
                else
                {
                    JSONObject lJSONObject = new JSONObject(pResultValue);

                    int lResultCode = 999;
                    // If the result_code text is not numeric, int.TryParse leaves 0, so only an
                    // exact 20000 shows the cancel message.
                    int.TryParse(lJSONObject.GetField("result_code").s, out lResultCode);
                    string lMessage = "결제가 실패했습니다.", lKey = "Popup_IAB_Fail";
                    if (lResultCode == 20000)
                    {
                        lMessage = "결제가 취소되었습니다.";
                        lKey = "Popup_IAB_Cancel";
                    }

                    OnClickDestroy();

                    CommonPopup.MessageBox(
                        lMessage,
                        lKey,
                        UIPopupState.OK,
                        UIPopupImageList.WARNING
                    );
                }
            }
        );
    }

    /// <summary>
    /// Applies a server purchase result to the given shop item and the shop's free gold timer, then
    /// updates gold and diamonds.
    /// </summary>
    public void OnRecvPurchaseResult(GameShopData.ShopItem pShopItem, object pResult)
    {
        GameShopData.PurchaseResultData lPurchaseResultData = GameShopData.PurchaseResultData.GetInstance(pResult);

        pShopItem.Init(lPurchaseResultData.aShopItem);
        GameManager.main.vGameShopData.SetFreeGoldResetTime(lPurchaseResultData.aLastFreeGoldTime);
        Logger.Log("OnRecvPurchaseResult - add_gold - " + lPurchaseResultData.aAddGold
            + ", add_dia - " + lPurchaseResultData.aAddDiamond);

        // Gold is read before RecvGoldDiaReward so that the effect starts from the pre-purchase
        // amount.
        int lOriginGold = GameManager.main.vUserData.aGold;
        GameManager.main.vGameShopData.RecvGoldDiaReward(
            lPurchaseResultData.aLastFreeGoldTime, lPurchaseResultData.aGold,
            lPurchaseResultData.aDiamond, lPurchaseResultData.aPayDiamond);

        // The effect amount is capped at 30. Added gold of 500 shows 30, and 12 shows 12.
        int lEffectGold = UnityEngine.Mathf.Min(30, lPurchaseResultData.aAddGold);
        RewardEffect.ShowRewardffect(lOriginGold, lEffectGold);

        // The popup stays open until the coroutine closes it, and aIsPurchasing remains set until
        // then.
        StartCoroutine(_CompleteReward());
    }
}

/*
 * Lists start-package shop items and buys one at a time, first through the vBribevelPlus store
 * purchase and then through a server confirmation. Awake collects the item for package 40000 and
 * for each jump map spec's start package, drops missing and duplicate items, sorts them and spawns
 * a StartPackageItem for each unlocked entry. A purchase click stores the chosen item in
 * mSelectedStartPackageItem, which acts as a lock. The store callback passes a successful result
 * to Request_BuyDRAREBEXInApp. OnResponsePurchase then finishes the store transaction, applies the
 * reward and clears the lock. Every failure path also clears the lock and shows a message box.
 */
using System.Collections.Generic;
using CombatJson;
using UnityEngine;

public class StartPackageNewPopup : PopUpManagerObject
{
    public StartPackageItem vItemPrefab;
    public Transform vItemParent;

    public CoolingOff vCoolingOff;

    /// <summary>
    /// Start package value of the last opened channel's jump map spec. Awake sets it before any
    /// AddStartPackageInfo call, because the unlock test compares against it.
    /// </summary>
    private int mLastOpenChannelStartPackage;
    private StartPackageItem mSelectedStartPackageItem;
    private List<StartPackageInfo> mStartPackageInfos = new List<StartPackageInfo>();

    /// <summary>
    /// Raw store result JSON from the latest successful store purchase. OnResponsePurchase later
    /// parses it for transaction_id, pay_id and store_product_id.
    /// </summary>
    private string mInAppInfo;

    public class StartPackageInfo
    {
        public GameShopData.ShopItem aShopItem;

        public bool aIsUnLock;
        public bool aIsEnable;

        /// <summary>
        /// Enabled items score 100000 plus the shop item index, and disabled ones score just the
        /// index. For example, index 7 gives 100007 when enabled and 7 when not.
        /// </summary>
        public int aSortScore { get { return (aIsEnable ? 1 : 0) * 100000 + aShopItem.aShopItemIndex; } }
    }

    private void Awake()
    {
        if (vCoolingOff == null) Logger.LogError("vCoolingOff is empty - " + this);

        mLastOpenChannelStartPackage = GameManager.main.vUserData.GetLastOpenChannel().vJumpMapSpec.aStartPackage;
        AddStartPackageInfo(40000);
        foreach (JumpMapSpec jumpMapSpec in JumpMapSpecTable.get.aSpecs)
        {
            AddStartPackageInfo(jumpMapSpec.aStartPackage);
        }

        InitStartPackageItems();

        vCoolingOff.UpdateCoolingOff();
    }

    private void AddStartPackageInfo(int pStartPackage)
    {
        GameShopData.ShopItem lShopItem = GameManager.main.vGameShopData.GetSpecialOfferItem(pStartPackage);
        // Packages with no special-offer shop item get no entry at all.
        if (lShopItem == null) return;

        StartPackageInfo lStartPackageInfo = new StartPackageInfo();
        lStartPackageInfo.aShopItem = lShopItem;
        // An item stays enabled while its buy count is below the maximum. For example, 1 bought of
        // a maximum of 1 is disabled but still listed.
        lStartPackageInfo.aIsEnable = lShopItem.aCurrentBuyCount < lShopItem.aMaxBuyCount;
        // A package is unlocked when it is at most 40003 or at most the last channel's value. For
        // example, with a last channel of 40005, packages 40004 and 40005 are unlocked and 40006
        // is locked.
        lStartPackageInfo.aIsUnLock = pStartPackage == 40000 || pStartPackage <= 40003 || pStartPackage <= mLastOpenChannelStartPackage;

        // Entries are deduplicated by shop item index, keeping the first one added. If two specs
        // share a package, or a spec also uses 40000, only one entry remains.
        if (mStartPackageInfos.FindIndex(e => e.aShopItem.aShopItemIndex == lShopItem.aShopItemIndex) == -1)
        {
            mStartPackageInfos.Add(lStartPackageInfo);
        }
    }

    private void InitStartPackageItems()
    {
        // Enabled entries come before disabled ones, then ascending shop item index. For example,
        // enabled 5, disabled 2 and enabled 3 end up ordered 3, 5, 2.
        mStartPackageInfos.Sort((l, r) =>
        {
            if (l.aIsEnable != r.aIsEnable)
            {
                return l.aIsEnable ? -1 : 1;
            }
            return l.aShopItem.aShopItemIndex.CompareTo(r.aShopItem.aShopItemIndex);
        });

        for (int i = 0; i < mStartPackageInfos.Count; i++)
        {
            StartPackageInfo lStartPackageInfo = mStartPackageInfos[i];
            // Locked entries stay in the list but get no item view.
            if (!lStartPackageInfo.aIsUnLock) continue;

            StartPackageItem lStartPackageItem = ObjectUtil.InstantiateComponentObject<StartPackageItem>(vItemPrefab, vItemParent);
            lStartPackageItem.Init(this, lStartPackageInfo);
        }
    }

    public void OnClickPurchase(StartPackageItem pStartPackageItem)
    {
        // A click while another purchase is still in progress is ignored.
        if (mSelectedStartPackageItem != null) return;

        mSelectedStartPackageItem = pStartPackageItem;

        _RequestDRAREBEXPurchase();
    }

    private void _RequestBuyShopItem()
    {
        GameShopData.ShopItem lShopItem = mSelectedStartPackageItem.aStartPackageInfo.aShopItem;
        GameManager.main.vHttpNetwork.Request_BuyShopItem(
            (int)lShopItem.aShopCategory, (int)lShopItem.aShopItemType, lShopItem.aShopItemIndex,
            lShopItem.aItemKind1Count, lShopItem.aPrice, OnResponsePurchase);
    }

    private void _RequestDRAREBEXPurchase()
    {
        GameShopData.ShopItem lShopItem = mSelectedStartPackageItem.aStartPackageInfo.aShopItem;
        string lUserPayLoad = GameManager.main.vGameShopData.GetUserPayLoad(
            (int)lShopItem.aShopCategory, (int)lShopItem.aShopItemType,
            lShopItem.aShopItemIndex, lShopItem.aItemKind1Count, lShopItem.aPrice);

        GameManager.main.vBribevelPlus.Purchase(lShopItem.aStoreProductKey, lUserPayLoad,
            (pResponseCode, pStoreProductKey, pResultValue) =>
            {
                // If the store reports a different product key, the lock is released and an error
                // box is shown. The key pair is logged only from the box's callback.
                if (!pStoreProductKey.Equals(lShopItem.aStoreProductKey))
                {
                    mSelectedStartPackageItem = null;

                    CommonPopup.MessageBox(
                        "not matched store key",
                        "Popup_UnKnown_Error",
                        UIPopupState.OK,
                        UIPopupImageList.WARNING,
                        null,
                        state =>
                        {
                            Logger.Log("store key - " + lShopItem.aStoreProductKey + " - return store key - " + pStoreProductKey);
                        }
                    );

                    return;
                }

                if (pResponseCode == 0)
                {
                    // The raw result is kept so that the server response handler can finish the
                    // store transaction.
                    mInAppInfo = pResultValue;
                    GameManager.main.vHttpNetwork.Request_BuyDRAREBEXInApp(pResultValue, OnResponsePurchase);
                }
                else
                {
                    JSONObject lJSONObject = new JSONObject(pResultValue);

                    int lResultCode = 999;
                    // If the result_code text is not numeric, int.TryParse leaves 0, which shows
                    // the general failure message.
                    int.TryParse(lJSONObject.GetField("result_code").s, out lResultCode);
                    string lMessage = "결제가 실패했습니다.", lKey = "Popup_IAB_Fail";
                    // Only result code 20000 switches to the cancel message and key.
                    if (lResultCode == 20000)
                    {
                        lMessage = "결제가 취소되었습니다.";
                        lKey = "Popup_IAB_Cancel";
                    }

                    mSelectedStartPackageItem = null;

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

    private void OnResponsePurchase(int pError, object pResult)
    {
        // This needs mSelectedStartPackageItem to still be set, since the lock is cleared only
        // inside this method or OnRecvPurchaseResult once a request has been sent.
        GameShopData.ShopItem lShopItem = mSelectedStartPackageItem.aStartPackageInfo.aShopItem;

        Dictionary<string, object> lResultData = (Dictionary<string, object>)pResult;
        if (pError == 0)
        {
            // Finishing the store transaction and tracking the purchase happen only for the cash
            // pay type, and only when store result JSON was stored.
            if (lShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash && !string.IsNullOrEmpty(mInAppInfo))
            {
                JSONObject lJSONObject = new JSONObject(mInAppInfo);

                GameManager.main.vBribevelPlus.FinishPurchase(lJSONObject.GetField("transaction_id").s, lJSONObject.GetField("pay_id").s);

                string id = lJSONObject.GetField("store_product_id").s;
                AppsFlyerTrackerCallbacks.main.TrackPurchaseEvent(id, lShopItem.aPrice.ToString());
            }

            OnRecvPurchaseResult(lResultData);
        }
        else
        {
            mSelectedStartPackageItem = null;

            // These three codes get the purchase-failed message. Any other code shows its number
            // instead, for example "code : [ 9001]".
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
    }

    private void OnRecvPurchaseResult(object pResult)
    {
        GameShopData.PurchaseResultData lPurchaseResultData = GameShopData.PurchaseResultData.GetInstance(pResult);

        mSelectedStartPackageItem.aStartPackageInfo.aShopItem.Init(lPurchaseResultData.aShopItem);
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
        int lEffectGold = Mathf.Min(30, lPurchaseResultData.aAddGold);
        RewardEffect.ShowRewardffect(lOriginGold, lEffectGold);

        // The item is marked disabled and its view refreshed before the lock is cleared. Then the
        // lobby's start package display is refreshed.
        mSelectedStartPackageItem.aStartPackageInfo.aIsEnable = false;
        mSelectedStartPackageItem.Refresh();
        mSelectedStartPackageItem = null;

        // FindObjectOfType returns an active PVPLobbyMgr, so one must exist in the scene, or this
        // call fails on null.
        Object.FindObjectOfType<PVPLobbyMgr>().RefreshStartPackage();
    }
}

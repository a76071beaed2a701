/*
 * Drives one random-offer shop entry: Init fills the labels from the random box spec and builds
 * the shared response callback, OnClickPurchase starts a purchase, and Update keeps the expiry
 * countdown current. Cash items first go through vBribevelPlus.Purchase; its successful result
 * string is saved in aInAppInfo and forwarded to the server with Request_BuyDRAREBEXInApp. Other
 * pay types go straight to Request_BuyShopItem. Both server paths end in aOnResponseDelegate,
 * which reports to the owning LobbyMenuShop and, for cash items, finishes the store transaction.
 * Init must run before any click, because the delegate is created there.
 */
using System.Collections.Generic;
using static GameNetworkProtocol;
using static GameShopData;
using UnityEngine;
using UnityEngine.UI;

public class ShopRandomOfferItem : MonoBehaviour
{	
	public GameShopData.ShopItem aShopItem { get; private set; }
	public LobbyMenuShop aLobbyMenuShop { get; private set; }
	public JumpRandomBoxSpecInfo aJumpRandomBoxSpecInfo { get; private set; }
	public bool aIsPurchasing { get; private set; }
	public OnResponseDelegate aOnResponseDelegate { get; private set; }
	public string aInAppInfo { get; private set; }

	public Sprite vItemBg;
	public Text vTextItemName;
	public Button vButtonBuy;
	public Text vTextRemainTime;

	public Image vIconOffer;
	public Image vIconDia;
	public Text vTextGoldAmount;
	public Text vTextDiaAmount;
	public Text vTextPrice;

	void Awake()
	{
		if (vItemBg == null) { Logger.LogError("vItemBg is empty - " + this); }
		if (vTextItemName == null) { Logger.LogError("vTextItemName is empty - " + this); }
		if (vButtonBuy == null) { Logger.LogError("vButtonBuy is empty - " + this); }
		if (vTextRemainTime == null) { Logger.LogError("vTextRemainTime is empty - " + this); }
		
		if (vIconOffer == null) { Logger.LogError("vIconOffer is empty - " + this); }
		if (vIconDia == null) { Logger.LogError("vIconDia is empty - " + this); }
		if (vTextGoldAmount == null) { Logger.LogError("vTextGoldAmount is empty - " + this); }
		if (vTextDiaAmount == null) { Logger.LogError("vTextDiaAmount is empty - " + this); }
		if (vTextPrice == null) { Logger.LogError("vTextPrice is empty - " + this); }
	}

	void Start()
	{
	}

	void Update()
	{
		_UpdateExpireTime();
	}

	public void OnClickPurchase()
	{
		Logger.Log("OnClickPurchase() - " + this);

		// Ignores repeated taps while a purchase is running; the flag is cleared by the response
		// delegate on success, or by the error popup's OK callback.
		if (aIsPurchasing) { return; }
		aIsPurchasing = true;

		if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash)
		{
			_RequestDRAREBEXPurchase();
		}
		else
		{
			_RequestBuyShopItem();
		}
	}

	public void Init(GameShopData.ShopItem pShopItem, LobbyMenuShop pLobbyMenuShop)
	{
		aIsPurchasing = false;
		aShopItem = pShopItem;
		aLobbyMenuShop = pLobbyMenuShop;

		// Reward strings depend on how often the item has been bought, so the spec is looked up
		// with the current buy count.
		aJumpRandomBoxSpecInfo = JumpRandomBoxView.@get.GetInfo(aShopItem.aShopItemIndex, aShopItem.aCurrentBuyCount);

		// The name is set through the LocalizingText key rather than the text itself, so that
		// component supplies the localized string.
		vTextItemName.GetComponent<LocalizingText>().aKey = aShopItem.aItemNameTextCode;
		vTextGoldAmount.text = aJumpRandomBoxSpecInfo.aRewardGoldString;
		vTextDiaAmount.text = aJumpRandomBoxSpecInfo.aRewardDiamondString;
		vTextPrice.text = GameManager.main.vBribevelPlus.GetPrice(aShopItem.aStoreProductKey);
		vIconDia.sprite = Spawner.sGetShopIcon("item_shop_diamond_02");

		// Items without a time limit hide the whole remain-time group (the label's parent), and
		// _UpdateExpireTime skips them as well.
		if (aShopItem.aTimeLimit <= 0)
		{
			vTextRemainTime.transform.parent.gameObject.SetActive(false);
		}

		// Built once per Init and shared by both request paths, so it captures this item's
		// ShopItem and menu.
		aOnResponseDelegate = delegate(int pError, object pResult)
		{
			Dictionary<string, object> result = (Dictionary<string, object>)pResult;
			if (pError == 0)
			{
				aLobbyMenuShop.OnRecvPurchaseResult(aShopItem, result);
				aLobbyMenuShop.RefreshShopInfo();
				aIsPurchasing = false;

				// A cash purchase is finished at the store only after the server accepts it;
				// transaction_id, pay_id and store_product_id are read from the store result saved
				// in aInAppInfo.
				if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash &&
					!string.IsNullOrEmpty(aInAppInfo))
				{
					CombatJson.JSONObject jo = new CombatJson.JSONObject(aInAppInfo);
					GameManager.main.vBribevelPlus.FinishPurchase(jo.GetField("transaction_id").s, jo.GetField("pay_id").s);
					string storeProductId = jo.GetField("store_product_id").s;
					AppsFlyerTrackerCallbacks.main.TrackPurchaseEvent(storeProductId, aShopItem.aPrice.ToString());
				}
			}
			else
			{
				// On a status query timeout the store transaction is still finished, using the
				// same saved result.
				if (pError == (int)APIResponseErrorCode.DRAREBEX_STATUS_QUERY_TIMEOUT_ERROR)
				{
					CombatJson.JSONObject jo = new CombatJson.JSONObject(aInAppInfo);
					GameManager.main.vBribevelPlus.FinishPurchase(jo.GetField("transaction_id").s, jo.GetField("pay_id").s);
				}

				// Other error codes show the code in a popup and clear aIsPurchasing on OK; the
				// three purchase-limit errors and the timeout go to the menu's PurchaseFail
				// instead.
				if (pError != (int)APIResponseErrorCode.PURCHASE_OVER_LIMIT_COUNT &&
					pError != (int)APIResponseErrorCode.PURCHASE_OVER_LIMIT_COST &&
					pError != (int)APIResponseErrorCode.PURCHASE_OVER_LIMIT_AND_UNKNOWN_COST &&
					pError != (int)APIResponseErrorCode.DRAREBEX_STATUS_QUERY_TIMEOUT_ERROR)
				{
					CommonPopup.MessageBox("code : [ " + pError + "]","Popup_UnKnown_Error", UIPopupState.OK, UIPopupImageList.WARNING, null,delegate(UIPopupState state)
		                                 {
		                                    	aIsPurchasing = false;
						                 },null,null);
				}
				else
				{
					aLobbyMenuShop.PurchaseFail();
				}
			}
		};
	}

	private void _RequestBuyShopItem()
	{
		GameManager.main.vHttpNetwork.Request_BuyShopItem((int)aShopItem.aShopCategory, (int)aShopItem.aShopItemType,
			aShopItem.aShopItemIndex, aShopItem.aItemKind1Count, aShopItem.aPrice,
			aOnResponseDelegate);
	}
	
	public void _RequestDRAREBEXPurchase()
	{
		// The payload carries category, type, index, count and price, the same values
		// Request_BuyShopItem sends for non-cash items.
		string pUserPayload = GameManager.main.vGameShopData.GetUserPayLoad((int)aShopItem.aShopCategory, (int)aShopItem.aShopItemType,
			                      aShopItem.aShopItemIndex, aShopItem.aItemKind1Count, aShopItem.aPrice);

		GameManager.main.vBribevelPlus.Purchase(aShopItem.aStoreProductKey, pUserPayload,
			delegate(int pResponseCode, string pStoreProductKey, string pResultValue)
		{
			// A callback for a different product key is reported in a popup and otherwise ignored.
			if (pStoreProductKey.Equals(aShopItem.aStoreProductKey) == false)
			{
				CommonPopup.MessageBox("not matched store key","Popup_UnKnown_Error", UIPopupState.OK, UIPopupImageList.WARNING, null,delegate(UIPopupState state)
		                                 {
		                                    	Logger.Log("store key - " + aShopItem.aStoreProductKey + " - return store key - " + pStoreProductKey);
						                 },null,null);
				return;
			}

			// A response code of 0 means the store purchase succeeded; the raw result is kept so
			// the delegate can finish the transaction after the server replies.
			if (pResponseCode == 0)
			{
				aInAppInfo = pResultValue;
				GameManager.main.vHttpNetwork.Request_BuyDRAREBEXInApp(pResultValue, aOnResponseDelegate);
			}
			else
			{
				CombatJson.JSONObject DRAREBEXResultJson = new CombatJson.JSONObject(pResultValue);
				// 999 is only a preset: TryParse writes 0 when parsing fails, so an unparsable
				// result_code ends as 0 and shows the generic failure message; only 20000 selects
				// the Popup_IAB_Cancel key.
				int resultCode = 999;
				int.TryParse(DRAREBEXResultJson.GetField("result_code").s, out resultCode);

				string message = "결제가 실패했습니다.";
				string localizingKey = "Popup_IAB_Fail";
				if (resultCode == 20000)
				{
					message = "결제가 취소되었습니다."; 
					localizingKey = "Popup_IAB_Cancel";
				}

				CommonPopup.MessageBox(message, localizingKey);
			}
		});
	} 

	private void _UpdateExpireTime()
	{
		if (aShopItem.aTimeLimit <= 0) { return; }

		// Compares server zone time, not UTC, with the expiry date; once it is reached the whole
		// shop is refreshed instead of the countdown being updated.
		if (GameManager.main.vUserData.aServerZoneTime.Ticks >= aShopItem.aExpireDate.Ticks)
		{
			aLobbyMenuShop.RefreshShopInfo();
			return;
		}

		vTextRemainTime.text = StringBuilderUtil.@get.GetRemainTimeString(aShopItem.aExpireDate);
	}

}

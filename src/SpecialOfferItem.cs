/*
 * Shows one item in a special offer popup and buys it through the store purchase flow. Init picks
 * the single-reward or gold-and-diamond layout from the offer type, fills the banner, price and
 * discount, and builds aOnResponseDelegate. That delegate finishes the store transaction for cash
 * items and hands the result to the owning SpecialOfferPopup. The three nested serializable
 * classes group UI pieces assigned in the Inspector, and Awake checks each group. aIsPurchasing
 * blocks repeated clicks; every path clears it when it ends, some only once an error popup is
 * confirmed.
 */
using System.Collections.Generic;
using static GameNetworkProtocol;
using static GameShopData;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferItem : MonoBehaviour
{	
	public E_SPECIAL_OFFER_TYPE aOfferType { get; private set; }
	public GameShopData.ShopItem aShopItem { get; private set; }
	public SpecialOfferPopup aSpecialOfferPopup { get; private set; }
	public JumpRandomBoxSpecInfo aJumpRandomBoxSpecInfo { get; private set; }
	public OnResponseDelegate aOnResponseDelegate { get; private set; }
	public bool aIsPurchasing { get; private set; }
	public string aInAppInfo { get; private set; }

	public Image vBanner;
	public Text vTextPrice;

	/// <summary>
	/// Single-reward row: the LocalizingText on vTextRewardInfo chooses the gold or diamond label,
	/// and the amount text is set directly.
	/// </summary>
	[System.Serializable]
	public class OfferReward
	{
		public GameObject vReward;
		public Text vTextRewardInfo;
		public Text vTextRewardAmount;

		/// <summary>
		/// Returns false if any of the three references is unassigned; Awake only logs this and
		/// does not stop.
		/// </summary>
		public bool CheckInspector()
		{
			if (vReward == null || vTextRewardInfo == null || vTextRewardAmount == null) { return false; }
			return true;
		}

		public void SetRewardInfo(GiftItem.GIFT_TYPE pGiftType, string pRewardAmount)
		{
			LocalizingText localizingText = vTextRewardInfo.gameObject.GetComponent<LocalizingText>();
			if (localizingText == null)
			{
				Logger.LogError("SetRewardInfo - not found localizingText component - " + this);
				return;
			}

			// Any gift type other than GOLD gets the diamond label.
			if (pGiftType == GiftItem.GIFT_TYPE.GOLD)
			{
				localizingText.aKey = "Special_Offer_Gold";
			}
			else
			{
				localizingText.aKey = "Special_Offer_Dia";
			}

			vTextRewardAmount.text = pRewardAmount;
		}
	}

	/// <summary>
	/// Row that shows gold and diamond amounts side by side; Init uses it for GoldAndDia offers.
	/// </summary>
	[System.Serializable]
	public class OfferRewardMulti
	{
		public GameObject vRewardMulti;
		public Text vTextRewardGoldAmount;
		public Text vTextRewardDiamondAmount;

		public bool CheckInspector()
		{
			if (vRewardMulti == null || vTextRewardGoldAmount == null || vTextRewardDiamondAmount == null) { return false; }
			return true;
		}

		public void SetRewardInfo(string pRewardGoldAmount, string pRewardDiaAmount)
		{
			vTextRewardGoldAmount.text = pRewardGoldAmount;
			vTextRewardDiamondAmount.text = pRewardDiaAmount;
		}

	}

	/// <summary>
	/// Discount badge; Init turns its panel on only when the item has discount text.
	/// </summary>
	[System.Serializable]
	public class OfferDisCount
	{
		public GameObject vPanelDisCount;		
		public Text vTextDisCount;

		public bool CheckInspector()
		{
			if (vPanelDisCount == null || vTextDisCount == null) { return false; }
			return true;
		}

		public void SetTextDisCount(string pTextDisCount)
		{
			vTextDisCount.text = pTextDisCount;
		}
		
	}

	public OfferReward vOfferReward;
	public OfferRewardMulti vOfferRewardMulti;
	public OfferDisCount vOfferDisCount;
	void Awake()
	{
		if (vBanner == null) { Logger.LogError("vBanner is empty - " + this); }
		if (vTextPrice == null) { Logger.LogError("vTextPrice is empty - " + this); }

		// Each group is checked as a whole, so the log does not say which field inside it is
		// missing.
		if (!vOfferReward.CheckInspector())
		{
			Logger.LogError("vOfferReward is empty - " + this);
		}

		if (!vOfferRewardMulti.CheckInspector())
		{
			Logger.LogError("vOfferRewardMulti is empty - " + this);
		}

		if (!vOfferDisCount.CheckInspector())
		{
			Logger.LogError("vOfferDisCount is empty - " + this);
		}

		aIsPurchasing = false;
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void OnClickPurchase()
	{
		Logger.Log("OnClickPurchase - " + this);

		if (aIsPurchasing) { return; }
		aIsPurchasing = true;

		// Every special offer goes through the store purchase, whatever its pay type.
		_RequestDRAREBEXPurchase();
	}

	public void Init(E_SPECIAL_OFFER_TYPE pOfferType, GameShopData.ShopItem pShopItem, SpecialOfferPopup pSpecialOfferPopup)
	{
		aOfferType = pOfferType;
		aShopItem = pShopItem;
		aSpecialOfferPopup = pSpecialOfferPopup;

		// Reward strings are looked up with the current buy count, as they depend on how often the
		// item was bought.
		aJumpRandomBoxSpecInfo = JumpRandomBoxView.@get.GetInfo(aShopItem.aShopItemIndex, aShopItem.aCurrentBuyCount);

		// Each case shows one reward layout and hides the other; an offer type outside these three
		// leaves both as they are in the prefab.
		switch (aOfferType)
		{
			case E_SPECIAL_OFFER_TYPE.Gold:
				vOfferReward.vReward.SetActive(true);
				vOfferReward.SetRewardInfo(GiftItem.GIFT_TYPE.GOLD, aJumpRandomBoxSpecInfo.aRewardGoldString);
				vOfferRewardMulti.vRewardMulti.SetActive(false);
				break;
			case E_SPECIAL_OFFER_TYPE.Diamond:
				vOfferReward.vReward.SetActive(true);
				vOfferReward.SetRewardInfo(GiftItem.GIFT_TYPE.DIAMOND, aJumpRandomBoxSpecInfo.aRewardDiamondString);
				vOfferRewardMulti.vRewardMulti.SetActive(false);
				break;
			case E_SPECIAL_OFFER_TYPE.GoldAndDia:
				vOfferRewardMulti.vRewardMulti.SetActive(true);
				vOfferRewardMulti.SetRewardInfo(aJumpRandomBoxSpecInfo.aRewardGoldString, aJumpRandomBoxSpecInfo.aRewardDiamondString);
				vOfferReward.vReward.SetActive(false);
				break;
		}

		// An empty icon code keeps the prefab's banner.
		if (string.IsNullOrEmpty(aShopItem.aJumpShopItemSpec.aItemIconCode) == false)
		{
			vBanner.sprite = Spawner.sGetBannerIcon(aShopItem.aJumpShopItemSpec.aItemIconCode);
		}

		vTextPrice.text = GameManager.main.vBribevelPlus.GetPrice(aShopItem.aStoreProductKey);

		// The panel is only ever switched on here. Stored text with a literal backslash-n, such as
		// 50%\nOFF, has it turned into a real line break, giving two lines.
		if( !string.IsNullOrEmpty(aShopItem.aDisplayDisCount))
		{
			vOfferDisCount.vPanelDisCount.SetActive(true);
			vOfferDisCount.SetTextDisCount(aShopItem.aDisplayDisCount.Replace("\\n","\n"));
		}

		aOnResponseDelegate = delegate(int pError, object pResult)
		{
			Dictionary<string, object> result = (Dictionary<string, object>)pResult;
			if (pError == 0)
			{
				// On success the store transaction is finished and tracked before the result is
				// handed to the popup, whose OnRecvPurchaseResult closes it.
				if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash &&
					!string.IsNullOrEmpty(aInAppInfo))
				{
					CombatJson.JSONObject jo = new CombatJson.JSONObject(aInAppInfo);
					GameManager.main.vBribevelPlus.FinishPurchase(jo.GetField("transaction_id").s, jo.GetField("pay_id").s);
					string storeProductId = jo.GetField("store_product_id").s;
					AppsFlyerTrackerCallbacks.main.TrackPurchaseEvent(storeProductId, aShopItem.aPrice.ToString());
				}

				aSpecialOfferPopup.OnRecvPurchaseResult(aShopItem, result);
				aIsPurchasing = false;
			}
			else
			{
				// On a status query timeout the store transaction is still finished from the saved
				// store result.
				if (pError == (int)APIResponseErrorCode.DRAREBEX_STATUS_QUERY_TIMEOUT_ERROR)
				{
					CombatJson.JSONObject jo = new CombatJson.JSONObject(aInAppInfo);
					GameManager.main.vBribevelPlus.FinishPurchase(jo.GetField("transaction_id").s, jo.GetField("pay_id").s);
				}

				// Other codes show the error code in a popup; the purchase-limit errors and the
				// timeout show the store failure message. Both popups clear aIsPurchasing on OK.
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
					CommonPopup.MessageBox("결제가 실패했습니다.", "Popup_IAB_Fail", UIPopupState.OK, UIPopupImageList.WARNING, null,delegate(UIPopupState state)
		                                 {
		                                    	aIsPurchasing = false;
						                 },null,null);
				}
			}
		};
	}
	public void _RequestDRAREBEXPurchase()
	{
		string pUserPayload = GameManager.main.vGameShopData.GetUserPayLoad((int)aShopItem.aShopCategory, (int)aShopItem.aShopItemType,
			                      aShopItem.aShopItemIndex, aShopItem.aItemKind1Count, aShopItem.aPrice);

		GameManager.main.vBribevelPlus.Purchase(aShopItem.aStoreProductKey, pUserPayload,
			delegate(int pResponseCode, string pStoreProductKey, string pResultValue)
		{
			// A callback for a different product key clears the flag at once and is reported, but
			// starts no server request.
			if (pStoreProductKey.Equals(aShopItem.aStoreProductKey) == false)
			{
				aIsPurchasing = false;
				CommonPopup.MessageBox("not matched store key","Popup_UnKnown_Error", UIPopupState.OK, UIPopupImageList.WARNING, null,delegate(UIPopupState state)
		                                 {
		                                    	Logger.Log("store key - " + aShopItem.aStoreProductKey + " - return store key - " + pStoreProductKey);
						                 },null,null);
				return;
			}

			// A response code of 0 means the store purchase succeeded; the result is kept in
			// aInAppInfo for finishing the transaction after the server replies.
			if (pResponseCode == 0)
			{
				aInAppInfo = pResultValue;
				GameManager.main.vHttpNetwork.Request_BuyDRAREBEXInApp(pResultValue, aOnResponseDelegate);
			}
			else
			{
				aIsPurchasing = false;
				CombatJson.JSONObject DRAREBEXResultJson = new CombatJson.JSONObject(pResultValue);
				// If result_code cannot be parsed, TryParse leaves 0 rather than 999, which also
				// gives the generic failure; only 20000 selects the cancel key.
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

	private void _RequestBuyShopItem()
	{
		GameManager.main.vHttpNetwork.Request_BuyShopItem((int)aShopItem.aShopCategory, (int)aShopItem.aShopItemType,
			aShopItem.aShopItemIndex, aShopItem.aItemKind1Count, aShopItem.aPrice,
			aOnResponseDelegate);
	}
}

/*
 * Holds the client's copy of the shop as sent by the server and answers the lobby's questions
 * about it. RecvShopItemInfo parses the server payload into ShopItem objects, sets the free-gold
 * reset time and rebuilds the special-offer views. It must run before GetItemList,
 * GetSpecialOfferItem, GetSpecialOfferItemList or GetSpecialOfferView, because those read
 * aItemInfoList and aSpecialOfferStatus, which stay null until then. Special-offer view and
 * purchase dates are kept per account in PlayerPrefs, PurchaseResultData parses a purchase
 * response, and GetUserPayLoad encodes a purchase description.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GameShopData : MonoBehaviour
{
	public enum E_SHOP_CATEGORY
	{
		Recommend,
		RandomOffer,
		Package,
		Character,
		Gold,
		Diamond,
	}

	public enum E_SHOP_ITEM_TYPE
	{
		Character,
		Gold,
		Diamond,
		Package,
		RandomBox,
	}

	public enum E_SPECIAL_OFFER_TYPE
	{
		Gold,
		Diamond,
		GoldAndDia,
	}

	/// <summary>
	/// Awake only logs when this is unassigned, but RecvGoldDiaReward and RecvSpecialOfferInfo
	/// dereference it, so those calls need it set in the inspector.
	/// </summary>
	public GameManager vManager;

	/// <summary>
	/// Holds the server's "reset" time converted to UTC plus 12 hours, and is written only through
	/// SetFreeGoldResetTime.
	/// </summary>
	public DateTime aFreeGoldResetTime
	{
		get;
		private set;
	}

	/// <summary>
	/// Replaced with a new list on every RecvShopItemInfo call, so references to an older list keep
	/// the old items.
	/// </summary>
	public List<ShopItem> aItemInfoList
	{
		get;
		private set;
	}

	/// <summary>
	/// RecvSpecialOfferInfo fills only the Gold and Diamond keys, so a GoldAndDia lookup through
	/// GetSpecialOfferView gets null.
	/// </summary>
	public Dictionary<E_SPECIAL_OFFER_TYPE, SpecialOfferView> aSpecialOfferStatus;

	public DateTime aServerTime
	{
		get;
		private set;
	}

	//클라이언트에서 쓰는 Display용 filter. 로비에서만 쓴다.
	public E_SHOP_CATEGORY aFocusCategory
	{
		get;
		private set;
	}

	// Use this for initialization
	void Awake()
	{
		if (vManager == null)
		{
			Logger.LogError("vManager is empty - " + this);
		}

		//default
		aFocusCategory = E_SHOP_CATEGORY.Recommend;
	}

	void Start()
	{
     
	}

	// Update is called once per frame
	void Update()
	{

	}
    
	/// <summary>
	/// One row of the server's shop list; the private constructor means instances come only from
	/// GetInstance, which runs Init.
	/// </summary>
	public class ShopItem
	{
		public const int cBeginnerStartPackage = 40000;
		public const int cUnlockStartPackage = 40003;

		/// <summary>
		/// Both limits are read only through aMaxBuyCount.
		/// </summary>
		private int mBuyCount;
		private int mDayLimitCount;

		private ShopItem() { }

		/// <summary>
		/// Every key must be present, or the indexer throws KeyNotFoundException, and numeric
		/// fields must parse as int. Values go through ToString first, so they parse whether the
		/// server sent them as strings or numbers. expire_date is converted to UTC so GetItemList
		/// can compare it with the server's UTC time.
		/// </summary>
		public void Init(Dictionary<string, object> pRecvData)
		{
			aShopCategory = (E_SHOP_CATEGORY)int.Parse(pRecvData["shop_category"].ToString());

			aShopItemType = (E_SHOP_ITEM_TYPE)int.Parse(pRecvData["item_type"].ToString());

			aShopItemIndex = int.Parse(pRecvData["item_index"].ToString());

			aSortOrder = int.Parse(pRecvData["sort_order"].ToString());

			mBuyCount = int.Parse(pRecvData["buy_count"].ToString());

			mDayLimitCount = int.Parse(pRecvData["day_limit_count"].ToString());

			aCurrentBuyCount = int.Parse(pRecvData["current_buy_count"].ToString());

			aTimeLimit = int.Parse(pRecvData["time_limit"].ToString());

			aExpireDate = DateTime.Parse(pRecvData["expire_date"].ToString()).ToUniversalTime();

			aItemNameTextCode = pRecvData["item_name_text_code"].ToString();

			aItemTextShortCode = pRecvData["item_text_short_code"].ToString();

			aItemTextLongCode = pRecvData["item_text_long_code"].ToString();

			aItemKind1Count = int.Parse(pRecvData["item_kind1_count"].ToString());

			aPrice = int.Parse(pRecvData["price"].ToString());

			aDisplayDisCount = pRecvData["display_discount"].ToString();

			aItemCodeAOS = pRecvData["item_code_AOS"].ToString();

			aItemCodeIOS = pRecvData["item_code_IOS"].ToString();

			aJumpShopItemSpec = JumpShopItemSpecTable.get.GetSpec((int)aShopItemType, aShopItemIndex);

			// Only Package items look up a reward spec, so aJumpBoxRewardSpec is null for every
			// other type. A missing spec is only logged, and the item is still kept.
			if (aShopItemType == E_SHOP_ITEM_TYPE.Package)
			{
				aJumpBoxRewardSpec = CSVTableSingleton<JumpBoxRewardSpecTable>.get.GetSpec(aShopItemIndex);

				if (aJumpBoxRewardSpec == null)
				{
					Logger.Log("not found JumpBoxRewardSpec - id - " + aShopItemIndex + " - " + this);
				}
			}
		}

		public E_SHOP_CATEGORY aShopCategory
		{
			get;
			private set;
		}

		public E_SHOP_ITEM_TYPE aShopItemType
		{
			get;
			private set;
		}

		public int aShopItemIndex
		{
			get;
			private set;
		}

		public int aSortOrder
		{
			get;
			private set;
		}

		public int aTimeLimit
		{
			get;
			private set;
		}
		
		public DateTime aExpireDate
		{
			get;
			private set;
		}

		public string aItemNameTextCode
		{
			get;
			private set;
		}

		public string aItemTextShortCode
		{
			get;
			private set;
		}

		public string aItemTextLongCode
		{
			get;
			private set;
		}

		public int aItemKind1Count
		{
			get;
			private set;
		}

		public int aPrice
		{
			get;
			private set;
		}
		
		public string aDisplayDisCount
		{
			get;
			private set;
		}

		public string aItemCodeAOS
		{
			get;
			private set;
		}

		public string aItemCodeIOS
		{
			get;
			private set;
		}

		public JumpShopItemSpec aJumpShopItemSpec
		{
			get;
			private set;
		}

		public JumpBoxRewardSpec aJumpBoxRewardSpec
		{
			get;
			private set;
		}

		/// <summary>
		/// The larger of the two limits, e.g. buy_count 0 and day_limit_count 3 give 3. When both
		/// are 0 the result is 0, which GetItemList treats as no limit.
		/// </summary>
		public int aMaxBuyCount
		{
			get
			{
				return Math.Max(mBuyCount, mDayLimitCount);
			}
		}

		public int aCurrentBuyCount
		{
			get;
			private set;
		}

		/// <summary>
		/// Returns the AOS code on every platform; aItemCodeIOS is not consulted here.
		/// </summary>
		public string aStoreProductKey
		{
			get
			{
				return aItemCodeAOS; 
			}
		}

		public static ShopItem GetInstance(Dictionary<string, object> pRecvData)
		{
			ShopItem lItemInfo = new ShopItem();

			lItemInfo.Init(pRecvData);

			return lItemInfo;
		}
	}

	/// <summary>
	/// Tracks when one kind of special offer was last viewed and last bought for one account. The
	/// key properties combine the account guid and the type name, e.g. "abc" and Gold give
	/// "abc_Gold_PackageLastView".
	/// </summary>
	public class SpecialOfferView
	{
		private SpecialOfferView() { }

		public E_SPECIAL_OFFER_TYPE aPackageType
		{
			get;
			private set;
		}

		public DateTime aLastViewDate
		{
			get;
			private set;
		}

		public DateTime aLastPurchaseDate
		{
			get;
			private set;
		}

		public string aAccountGuid
		{
			get;
			private set;
		}

		public string aPrefsKey
		{
			get
			{
				return aAccountGuid + "_" + aPackageType.ToString() + "_PackageLastView";
			}
		}

		public string aPrefsPurchaseKey
		{
			get
			{
				return aAccountGuid + "_" + aPackageType.ToString() + "_PackageLastPurchase";
			}
		}

		public bool aCanView
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The guid and type are assigned first because aPrefsKey and aPrefsPurchaseKey are built
		/// from them. A missing or empty stored value becomes DateTime.MinValue; otherwise it is
		/// parsed from the string that the setters wrote with ToString.
		/// </summary>
		public void Init(string pAccountGuid, E_SPECIAL_OFFER_TYPE pPackageType)
		{
			aAccountGuid = pAccountGuid;
			aPackageType = pPackageType;

			aLastViewDate = string.IsNullOrEmpty(PlayerPrefs.GetString(aPrefsKey, string.Empty)) ? DateTime.MinValue : DateTime.Parse(PlayerPrefs.GetString(aPrefsKey, string.Empty));
			aLastPurchaseDate =  string.IsNullOrEmpty(PlayerPrefs.GetString(aPrefsPurchaseKey, string.Empty)) ? DateTime.MinValue : DateTime.Parse(PlayerPrefs.GetString(aPrefsPurchaseKey, string.Empty));
		}

		/// <summary>
		/// Uses the server zone time rather than the device clock and writes it straight to
		/// PlayerPrefs under the account-specific key.
		/// </summary>
		public void SetLastViewDate()
		{
			aLastViewDate = GameManager.main.vUserData.aServerZoneTime;
			PlayerPrefs.SetString(aPrefsKey, aLastViewDate.ToString());
		}

		public void SetLastPurchaseDate()
		{
			aLastPurchaseDate = GameManager.main.vUserData.aServerZoneTime;
			PlayerPrefs.SetString(aPrefsPurchaseKey, aLastPurchaseDate.ToString());
		}

		public static SpecialOfferView GetInstance(string pAccountGuid, E_SPECIAL_OFFER_TYPE pPackageType)
		{
			SpecialOfferView lView = new SpecialOfferView();

			lView.Init(pAccountGuid, pPackageType);

			return lView;
		}
	}

	/// <summary>
	/// Parses a purchase response: "reset" sits at the top level and everything else under
	/// "updated". The add_ amounts are int, while gold, diamond and pay_diamond are parsed as long.
	/// </summary>
	public class PurchaseResultData
	{
		private PurchaseResultData() { }

		public DateTime aLastFreeGoldTime
		{
			get;
			private set;
		}

		public int aAddGold
		{
			get;
			private set;
		}

		public int aAddDiamond
		{
			get;
			private set;
		}
			
		public Dictionary<string, object> aCharInfo
		{
			get;
			private set;
		}

		public Dictionary<string, object> aPackageInfo
		{
			get;
			private set;
		}

		public long aGold
		{
			get;
			private set;
		}

		public long aDiamond
		{
			get;
			private set;
		}

		public long aPayDiamond
		{
			get;
			private set;
		}

		public Dictionary<string, object> aShopItem
		{
			get;
			private set;
		}

		/// <summary>
		/// pResult must be a Dictionary&lt;string, object&gt;, or the cast throws. The nested
		/// char_info, package_reward and shop_item values are cast directly, so a null value stays
		/// null but any other non-dictionary value throws.
		/// </summary>
		public void Init(object pResult)
		{
			var lResult = (Dictionary<string, object>)pResult;

			DateTime lTime = DateTime.Parse(lResult["reset"].ToString());

			aLastFreeGoldTime = lTime.ToUniversalTime();


			var lUpdatedInfo = (Dictionary<string, object>)lResult["updated"];

			aAddGold = int.Parse(lUpdatedInfo["add_gold"].ToString());

			aAddDiamond = int.Parse(lUpdatedInfo["add_diamond"].ToString());

			aCharInfo = (Dictionary<string, object>)lUpdatedInfo["char_info"];

			aPackageInfo = (Dictionary<string, object>)lUpdatedInfo["package_reward"];

			aGold = long.Parse(lUpdatedInfo["gold"].ToString());

			aDiamond = long.Parse(lUpdatedInfo["diamond"].ToString());

			aPayDiamond = long.Parse(lUpdatedInfo["pay_diamond"].ToString());

			aShopItem = (Dictionary<string, object>)lUpdatedInfo["shop_item"];
		}

		public static PurchaseResultData GetInstance(object pResult)
		{
			PurchaseResultData lResult = new PurchaseResultData();
			lResult.Init(pResult);
			return lResult;
		}
	}

	/// <summary>
	/// Each element of "items" must be a Dictionary&lt;string, object&gt;, or the foreach cast
	/// throws. The special-offer views are rebuilt at the end, which rereads their dates from
	/// PlayerPrefs.
	/// </summary>
	public void RecvShopItemInfo(object pObject)
	{
		Dictionary<string, object> lRecvData = (Dictionary<string, object>)pObject;

		List<System.Object> lRecvItemsList = (List<System.Object>)lRecvData["items"];

		DateTime lTime = DateTime.Parse(lRecvData["reset"].ToString());

		DateTime lUTCTime = lTime.ToUniversalTime();

		SetFreeGoldResetTime(lUTCTime);

		aItemInfoList = new List<ShopItem>();

		foreach (Dictionary<string, object> lItem in lRecvItemsList)
		{
			aItemInfoList.Add(ShopItem.GetInstance(lItem));
		}

		RecvSpecialOfferInfo();

		Logger.Log("RecvShopItemInfo - count -" + aItemInfoList.Count);
	}

	/// <summary>
	/// Keeps items of the requested category and skips three kinds: sort order 0, expired
	/// time-limited items and sold-out items. The rest is sorted ascending by aSortOrder. List.Sort
	/// is not stable, so items with equal sort orders may come back in any order.
	/// </summary>
	public List<ShopItem> GetItemList(E_SHOP_CATEGORY pShopCategory)
	{
		List<ShopItem> lViewList = new List<ShopItem>();

		foreach(ShopItem lItem in aItemInfoList)
		{
			if(lItem.aShopCategory == pShopCategory)
			{
				if(lItem.aSortOrder == 0)
				{
					//보여주지 않기로 한 상품
					continue;
				}

				// Both sides are UTC. For example, an item with time_limit 1 whose expiry is
				// earlier than the current server time is hidden.
				if(lItem.aTimeLimit >= 1 && GameManager.main.vUserData.aServerUTCTime > lItem.aExpireDate)
				{
					//시간제한 상품에서, 현재시간보다 만료시간이 작을 때
					continue;
				}

				// For example, a max of 3 with 3 already bought hides the item, while a max of 0
				// never hides it here.
				if(lItem.aMaxBuyCount >= 1 && lItem.aCurrentBuyCount >= lItem.aMaxBuyCount)
				{
					//이미 최대 구매횟수 일 때
					continue;
				}
						
				lViewList.Add(lItem);
			}
		}

		lViewList.Sort(delegate (ShopItem x, ShopItem y)
		{
			return x.aSortOrder.CompareTo(y.aSortOrder);
		});

		return lViewList;
	}

	//개별 상품에 대한 정보는 특가패키지 뷰에서 얻어간다.
	public ShopItem GetSpecialOfferItem(int pItemIndex)
	{
		ShopItem lItem = null;

		for (int i = 0; i < aItemInfoList.Count; i++)
		{
			if (aItemInfoList[i].aShopItemType != E_SHOP_ITEM_TYPE.RandomBox || aItemInfoList[i].aShopItemIndex != pItemIndex)
			{
				//같은 패키지 정보가 아니다
				continue;
			}

			lItem = aItemInfoList[i];

			break;
		}

		return lItem;
	}

	/// <summary>
	/// For example, a reset time of 03:00 UTC gives a free-gold reset time of 15:00 UTC.
	/// </summary>
	public void SetFreeGoldResetTime(DateTime pLastFreeGoldTime)
	{
		pLastFreeGoldTime = pLastFreeGoldTime.AddHours(12);

		aFreeGoldResetTime = pLastFreeGoldTime;
	}

	/// <summary>
	/// The arguments are new totals, and each one is turned into a change against the current user
	/// data. For example, pGold 1500 with 1000 held calls ChangeGold(500). pLastFreeGoldTime is not
	/// used.
	/// </summary>
	public void RecvGoldDiaReward(DateTime pLastFreeGoldTime, long pGold, long pDiamond, long pPayDiamond)
	{
		vManager.vUserData.ChangeGold((int)(pGold - vManager.vUserData.aGold));
		vManager.vUserData.ChangeCash((int)(pDiamond - vManager.vUserData.aCash));
		vManager.vUserData.ChangePayCash((int)(pPayDiamond - vManager.vUserData.aPayCash));
	}

	/// <summary>
	/// Builds a fresh dictionary each time from vManager.aAccountGuid, so the account guid must be
	/// known before the shop data arrives.
	/// </summary>
	public void RecvSpecialOfferInfo()
	{
		aSpecialOfferStatus = new Dictionary<E_SPECIAL_OFFER_TYPE, SpecialOfferView>();

		aSpecialOfferStatus.Add(E_SPECIAL_OFFER_TYPE.Gold, SpecialOfferView.GetInstance(vManager.aAccountGuid, E_SPECIAL_OFFER_TYPE.Gold));

		aSpecialOfferStatus.Add(E_SPECIAL_OFFER_TYPE.Diamond, SpecialOfferView.GetInstance(vManager.aAccountGuid, E_SPECIAL_OFFER_TYPE.Diamond));
	}

	/// <summary>
	/// Returns null after logging when the type has no view, which is always the case for
	/// GoldAndDia.
	/// </summary>
	public SpecialOfferView GetSpecialOfferView(E_SPECIAL_OFFER_TYPE pSpecialOfferType)
	{
		if (aSpecialOfferStatus.ContainsKey(pSpecialOfferType))
		{
			return aSpecialOfferStatus[pSpecialOfferType];
		}

		Logger.LogError("GetSpecialOfferView - not found special offer type - " + pSpecialOfferType);

		return null;
	}

	/// <summary>
	/// Selects RandomBox items whose index falls in a half-open range: Gold 10000–19999, Diamond
	/// 20000–29999, GoldAndDia 30000–39999. Results are sorted by index. Any other enum value
	/// leaves the range at 0–0, which gives an empty list.
	/// </summary>
	public List<ShopItem> GetSpecialOfferItemList(E_SPECIAL_OFFER_TYPE pOfferType)
	{
		List<ShopItem> lItemList = new List<ShopItem>();

		int lBeginSpecOfferIndex = 0;
		int lEndSpecOfferIndex = 0;

		switch (pOfferType)
		{
			case E_SPECIAL_OFFER_TYPE.Gold:
				{
					lBeginSpecOfferIndex = 10000;
					lEndSpecOfferIndex = 20000;
				}
				break;
			case E_SPECIAL_OFFER_TYPE.Diamond:
				{
					lBeginSpecOfferIndex = 20000;
					lEndSpecOfferIndex = 30000;
				}
				break;
			case E_SPECIAL_OFFER_TYPE.GoldAndDia:
				{
					lBeginSpecOfferIndex = 30000;
					lEndSpecOfferIndex = 40000;
				}
				break;
		}

		foreach (ShopItem lItem in aItemInfoList)
		{
			if (lItem.aShopItemType != E_SHOP_ITEM_TYPE.RandomBox)
			{
				continue;
			}

			if (lItem.aShopItemIndex >= lBeginSpecOfferIndex &&
			    lItem.aShopItemIndex < lEndSpecOfferIndex)
			{
				lItemList.Add(lItem);
			}
		}

		lItemList.Sort(delegate (ShopItem x, ShopItem y)
		{
			return x.aShopItemIndex.CompareTo(y.aShopItemIndex);
		});

		return lItemList;
	}

	/// <summary>
	/// Writes the five purchase fields as a JSON object, encodes its text as UTF-8 and returns the
	/// bytes as a Base64 string.
	/// </summary>
	public string GetUserPayLoad(int pShopCategory, int pShopItemType, int pShopItemIndex, int pShopItemCount, int pPrice)
	{
		CombatJson.JSONObject lPayloadJson = new CombatJson.JSONObject();

		lPayloadJson.AddField("shop_category", pShopCategory);
		lPayloadJson.AddField("item_type", pShopItemType);
		lPayloadJson.AddField("item_index", pShopItemIndex);
		lPayloadJson.AddField("item_kind1_count", pShopItemCount);
		lPayloadJson.AddField("price", pPrice);

		byte[] lByte = System.Text.Encoding.UTF8.GetBytes(lPayloadJson.ToString());
		return Convert.ToBase64String(lByte);
	}

	/// <summary>
	/// The only setter for aFocusCategory after Awake sets the Recommend default.
	/// </summary>
	public void SetFocusCategory( E_SHOP_CATEGORY pCategory )
	{
		aFocusCategory = pCategory;
	}
}

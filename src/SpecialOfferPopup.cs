/*
 * Popup that lists the special offer items for one offer type, records when the offer was viewed
 * and bought, and shows a reward popup after a purchase. Init hands each SpecialOfferItem its
 * matching ShopItem and this popup. A successful purchase then calls back into
 * OnRecvPurchaseResult, which updates shop and currency data, sets mPurchased and closes the
 * popup. Closing without a purchase logs the decline and, for gold offers, queues the free charge
 * flow alarm.
 */
using System.Collections.Generic;
using static GameShopData;
public class SpecialOfferPopup : PopUpManagerObject
{	
	public SpecialOfferView aSpecialOfferView { get; private set; }
	public bool mPurchased;
	public SpecialOfferItem[] vSpeicalOfferItems;
	public ShopOfferRewardPopup vShopOfferRewardPopup;
	public CoolingOff vCoolingOff;

	private E_SPECIAL_OFFER_TYPE aSpecialOfferType;
	
	void Awake()
	{
		if (vShopOfferRewardPopup == null) { Logger.LogError("vShopOfferRewardPopup is empty - " + vShopOfferRewardPopup); }
		if (vCoolingOff == null) { Logger.LogError("vCoolingOff is empty - " + this); }

		vCoolingOff.UpdateCoolingOff();
	}
	public override void OnEnable()
	{
		base.OnEnable();
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
	}
	
	/// <summary>
	/// Closing always lifts the alarm pause, whether or not anything was bought.
	/// </summary>
	public override void OnClickDestroy ()
	{
		GameManager.main.vGameAlarm.ExecutePause(false);
		
		if(mPurchased == false)
		{
			if(aSpecialOfferType == E_SPECIAL_OFFER_TYPE.Gold)
			{
				GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_FREE_CHARGE));
			}
			
			GameManager.main.vAnalytics.LogSpecialOfferPopup(true);
		}

		base.OnClickDestroy();
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public void Init(E_SPECIAL_OFFER_TYPE pSpecialOfferType)
	{
		aSpecialOfferType = pSpecialOfferType;
		aSpecialOfferView = GameManager.main.vGameShopData.GetSpecialOfferView(pSpecialOfferType);
		if (aSpecialOfferView != null)
		{
			aSpecialOfferView.SetLastViewDate();
		}

		List<GameShopData.ShopItem> shopItemList = GameManager.main.vGameShopData.GetSpecialOfferItemList(pSpecialOfferType);
		// Items are paired with the list by index, so the list needs at least as many entries as
		// vSpeicalOfferItems.
		for (int i = 0; i < vSpeicalOfferItems.Length; i++)
		{
			vSpeicalOfferItems[i].Init(pSpecialOfferType, shopItemList[i], this);
		}
		
		mPurchased = false;
	}

	public void OnRecvPurchaseResult(GameShopData.ShopItem pShopItem, object pResult)
	{
		PurchaseResultData data = PurchaseResultData.GetInstance(pResult);

		// The item's local data is refreshed from the server's copy in the result.
		pShopItem.Init(data.aShopItem);
		GameManager.main.vGameShopData.SetFreeGoldResetTime(data.aLastFreeGoldTime);
		Logger.Log("OnRecvPurchaseResult - add_gold - " + data.aAddGold + ", add_dia - " + data.aAddDiamond);

		mPurchased = true;
		GameManager.main.vAnalytics.LogSpecialOfferPopup(false);
		
		aSpecialOfferView.SetLastPurchaseDate();
	
		// mPurchased is set before closing, so OnClickDestroy skips the decline logging and the
		// free charge alarm.
		OnClickDestroy();

		// Gold and diamond are read before RecvGoldDiaReward applies the reward, so the reward
		// popup gets the old totals plus the amounts added.
		int curGold = GameManager.main.vUserData.aGold;
		int curDiamond = GameManager.main.vUserData.aTotalCash;
		GameManager.main.vGameShopData.RecvGoldDiaReward(data.aLastFreeGoldTime, data.aGold, data.aDiamond, data.aPayDiamond);
		
		ShopOfferRewardPopup pPopup = ObjectUtil.InstantiateComponentObject<ShopOfferRewardPopup>(vShopOfferRewardPopup);
		pPopup.Init(curGold, curDiamond, data.aAddGold, data.aAddDiamond);
	}


}

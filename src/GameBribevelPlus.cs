using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using BribevelPlus.Unity;
using LibShare;

/// <summary>
/// The game's side of the publisher SDK: sign-in by the SNS platform (then GameManager.Login),
/// in-app purchases and their unfinished receipts, store prices, and the GDPR country check.
/// A purchase hands on the receipt as JSON {transaction_id, pay_id, store_product_id, user_payload};
/// it stays unfinished (PlayerPrefs) until FinishPurchase.
/// </summary>
public class GameBribevelPlus : MonoBehaviour
{
	public class BribevelLoginInfo
	{
		public IGamePlatformProtocol aGamePlatformProtocol { get; set; }
		public string aMemberId { get; set; }
		public string aRegNation { get; set; }
		public string aConflictMemberId { get; set; }
	}

	public enum GDPR_CHECK_STATE
	{
		NONE,
		EU_YES,
		EU_NO,
	}

	private const string cGDPRStatePrefKey = "BribevelGDPRState";
	private const string cUnfinishedPurchasePrefKey = "BribevelUnfinishedPurchase";
	private const int cPurchaseFailed = 1;
	private static readonly string[] cGDPRCountries = {
		"AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT",
		"LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO", "GB" };

	[SerializeField] private string mAppId = string.Empty;
	private Dictionary<string, string> mPriceDict = new Dictionary<string, string>();

	public string aAppId { get { return mAppId; } }
	public BribevelLoginInfo aBribevelLoginInfo { get; private set; }
	public Action aLoginFailuerAction { get; set; }
	public Action<bool> aResultGetGDPRLocale { get; set; }
	public string aGDPRLocale { get; private set; }

	public GDPR_CHECK_STATE aGDPRState
	{
		get { return (GDPR_CHECK_STATE)PlayerPrefs.GetInt(cGDPRStatePrefKey, (int)GDPR_CHECK_STATE.NONE); }
		set { PlayerPrefs.SetInt(cGDPRStatePrefKey, (int)value); }
	}

	public void Init()
	{
		mPriceDict.Clear();
		Logger.Log("[GameBribevelPlus] Init - unfinished purchases " + _LoadUnfinishedPurchases().Count);
	}

	/// <summary>
	/// A guest signs in with this device's id, Facebook with its user id. Signing in again while
	/// authenticated (linking Facebook in the lobby) is a relogin, and a member other than the
	/// current one goes to the server as the conflicting account.
	/// </summary>
	public void LoginByProviderSNS(IGamePlatformProtocol pProtocol)
	{
		string lUserId = string.IsNullOrEmpty(pProtocol.aLoginId) ? SystemInfo.deviceUniqueIdentifier : pProtocol.aLoginId;
		PPPlugController.Instance.Login(pProtocol.aPlatformType.ToString(), lUserId, (pSuccess, pMemberId) =>
		{
			if (!pSuccess)
			{
				Logger.LogWarning("[GameBribevelPlus] login failed - " + pProtocol);
				if (aLoginFailuerAction != null)
					aLoginFailuerAction();
				return;
			}

			bool lIsRelogin = GameManager.main.aIsAuthenticated;
			string lPrevMemberId = aBribevelLoginInfo != null ? aBribevelLoginInfo.aMemberId : null;
			BribevelLoginInfo lInfo = new BribevelLoginInfo();
			lInfo.aGamePlatformProtocol = pProtocol;
			lInfo.aMemberId = pMemberId;
			lInfo.aRegNation = pProtocol.aLocale.ToLower();
			lInfo.aConflictMemberId = (lIsRelogin && lPrevMemberId != null && lPrevMemberId != pMemberId) ? lPrevMemberId : string.Empty;
			aBribevelLoginInfo = lInfo;
			GameManager.main.Login(lInfo, lIsRelogin);
		});
	}

	public void LogoutByProviderSNS()
	{
		PPPlugController.Instance.Logout();
		aBribevelLoginInfo = null;
	}

	public bool IsCheckGDPR()
	{
		return aGDPRState != GDPR_CHECK_STATE.NONE;
	}

	public bool IsGDPRCountry()
	{
		return aGDPRState == GDPR_CHECK_STATE.EU_YES;
	}

	public bool IsEUCountry(string pLocale)
	{
		return Array.IndexOf(cGDPRCountries, pLocale.ToUpper()) >= 0;
	}

	/// <summary>
	/// The device's country, two letters.
	/// </summary>
	public void GetLocale()
	{
		aGDPRLocale = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		if (aResultGetGDPRLocale != null)
			aResultGetGDPRLocale(true);
	}

	/// <summary>
	/// The store gives no price list here, so the price texts come from the shop's own prices.
	/// </summary>
	public void GetPriceLocalization()
	{
		mPriceDict.Clear();
		if (GameManager.main.vGameShopData.aItemInfoList == null)
			return;
		foreach (GameShopData.ShopItem lItem in GameManager.main.vGameShopData.aItemInfoList)
			mPriceDict[lItem.aStoreProductKey] = StringBuilderUtil.get.GetNumberComma(lItem.aPrice);
	}

	public string GetPrice(string pStoreProductKey)
	{
		string lPrice;
		return mPriceDict.TryGetValue(pStoreProductKey, out lPrice) ? lPrice : string.Empty;
	}

	/// <summary>
	/// pCallback gets (0, key, receipt JSON) when paid, else (cPurchaseFailed, key, {result_code}).
	/// </summary>
	public void Purchase(string pStoreProductKey, string pUserPayload, Action<int, string, string> pCallback)
	{
		PPPlugController.Instance.Purchase(pStoreProductKey, pUserPayload, (pPaid, pTransactionId, pPayId) =>
		{
			if (!pPaid)
			{
				pCallback(cPurchaseFailed, pStoreProductKey, "{\"result_code\":\"" + cPurchaseFailed + "\"}");
				return;
			}
			Dictionary<string, object> lReceipt = new Dictionary<string, object>();
			lReceipt.Add("transaction_id", pTransactionId);
			lReceipt.Add("pay_id", pPayId);
			lReceipt.Add("store_product_id", pStoreProductKey);
			lReceipt.Add("user_payload", pUserPayload);
			string lInAppInfo = Json.Serialize(lReceipt);
			List<string> lUnfinished = _LoadUnfinishedPurchases();
			lUnfinished.Add(lInAppInfo);
			_SaveUnfinishedPurchases(lUnfinished);
			pCallback(0, pStoreProductKey, lInAppInfo);
		});
	}

	public void FinishPurchase(string pTransactionId, string pPayId)
	{
		List<string> lUnfinished = _LoadUnfinishedPurchases();
		lUnfinished.RemoveAll(lInAppInfo =>
		{
			Dictionary<string, object> lReceipt = (Dictionary<string, object>)Json.Deserialize(lInAppInfo);
			return (string)lReceipt["transaction_id"] == pTransactionId && (string)lReceipt["pay_id"] == pPayId;
		});
		_SaveUnfinishedPurchases(lUnfinished);
	}

	/// <summary>
	/// Paid purchases whose goods the server never confirmed are sent again (retryDRAREBEXInApp).
	/// </summary>
	public void RetryUnfinishedPurchase(Action<bool> pOnComplete)
	{
		List<string> lUnfinished = _LoadUnfinishedPurchases();
		if (lUnfinished.Count == 0)
		{
			pOnComplete(true);
			return;
		}
		GameManager.main.vHttpNetwork.Request_RetryDRAREBEXInApp(lUnfinished, delegate (int pError, object pResult)
		{
			if (pError == 0)
				_SaveUnfinishedPurchases(new List<string>());
			pOnComplete(pError == 0);
		});
	}

	public void OpenCustomerCenter()
	{
		Logger.Log("[GameBribevelPlus] OpenCustomerCenter - the SDK has no customer centre here");
	}

	private List<string> _LoadUnfinishedPurchases()
	{
		List<object> lList = Json.Deserialize(PlayerPrefs.GetString(cUnfinishedPurchasePrefKey, "[]")) as List<object>;
		return lList == null ? new List<string>() : lList.ConvertAll(lItem => (string)lItem);
	}

	private void _SaveUnfinishedPurchases(List<string> pList)
	{
		PlayerPrefs.SetString(cUnfinishedPurchasePrefKey, Json.Serialize(pList));
	}
}

/*
 * Drives the lobby's shop panel, which fills fixed slots for five item categories and builds a
 * paged, swipeable row of random offers from GameManager.main.vGameShopData. Awake checks the
 * inspector wiring and calls Initialize. Each OnEnable calls RefreshShopInfo, which destroys the
 * built offers and runs Initialize again, then scrolls to the category stored in the shop data.
 * The lobby switches panels through MoveMenuObject, which slides this panel by whole screen widths
 * and leaves it shown only if it is the target. Purchase popups share one aIsShowPopup guard and
 * report results back through OnRecvPurchaseResult and PurchaseFail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class LobbyMenuShop : MonoBehaviour, PVPLobbyMgr.ILobbyMenuPanel
{
	[System.Serializable]
	public class CategoryRecommend
	{
		public ShopItem[] vShopItem;

		/// <summary>
		/// Returns false only when no slots are assigned; _InitCategory fills these slots by index.
		/// </summary>
		public bool CheckInspector()
		{
			if (vShopItem.Length <= 0) return false;
			return true;
		}
	}
	[System.Serializable]
	public class CategoryRandomOffer
	{
		public GameObject vRoot;
		public ShopRandomOfferItem[] vShopItem;
		public Text vTextRandomOfferTitle;

		/// <summary>
		/// The offer items are created at runtime by _InitRandomOffer, so only the root and the
		/// title label are checked here.
		/// </summary>
		public bool CheckInspector()
		{
			if (vTextRandomOfferTitle == null || vRoot == null) return false;
			return true;
		}

		/// <summary>
		/// Builds the label as the localized heading plus a 1-based page count; for example, the
		/// second of five offers gives " 2/5" after the heading.
		/// </summary>
		public void SetTitle(Transform pTransform)
		{
			int lIndex = GetIndex(pTransform);
			vTextRandomOfferTitle.text = LocalizingTable.@get.GetLocalizingText("Shop_Category_Offer") + " " + (lIndex + 1) + "/" + vShopItem.Length;
		}

		/// <summary>
		/// Finds the array position of the page's object by comparing GameObjects. If none matches,
		/// it returns 0, so the title then reads as the first page.
		/// </summary>
		private int GetIndex(Transform pCurrentTransform)
		{
			for (int i = 0; i < vShopItem.Length; i++)
			{
				if (pCurrentTransform.gameObject.Equals(vShopItem[i].gameObject))
				{
					return i;
				}
			}
			return 0;
		}
	}
	[System.Serializable]
	public class CategoryCharacter
	{
		public ShopItem[] vShopItem;

		public bool CheckInspector()
		{
			if (vShopItem.Length <= 0) return false;
			return true;
		}
	}
	[System.Serializable]
	public class CategoryPackage
	{
		public ShopItem[] vShopItem;

		public bool CheckInspector()
		{
			if (vShopItem.Length <= 0) return false;
			return true;
		}
	}
	[System.Serializable]
	public class CategoryGold
	{
		public ShopItem[] vShopItem;

		public bool CheckInspector()
		{
			if (vShopItem.Length <= 0) return false;
			return true;
		}
	}
	[System.Serializable]
	public class CategoryDiamond
	{
		public ShopItem[] vShopItem;
		
		public bool CheckInspector()
		{
			if (vShopItem.Length <= 0) return false;
			return true;
		}
	}

	public CategoryRecommend vCategoryRecommend;
	public CategoryRandomOffer vCategoryRandomOffer;
	public CategoryCharacter vCategoryCharacter;
	public CategoryPackage vCategoryPackage;
	public CategoryGold vCategoryGold;
	public CategoryDiamond vCategoryDiamond;
	public RectTransform vRandomOfferHorizontal;
	public HorizontalScrollSnap vHorizontalScrollSnap;
	public ScrollRect vScrollRect;
	public CoolingOff vCoolingOff;

	/// <summary>
	/// Normalized vertical scroll position used when the Character category has focus; 1 is the top
	/// of the scroll view.
	/// </summary>
	private readonly float sCharVerticalPosition = 0.55f;

	/// <summary>
	/// Shared by the three purchase popup openers; while it is true, each of them returns without
	/// opening another popup.
	/// </summary>
	public bool aIsShowPopup = false;

	/// <summary>
	/// Records whether the last MoveMenuObject target was this panel. MoveObject reads it when its
	/// slide ends, so a newer call changes what an older, still-running slide does.
	/// </summary>
	private bool mTestIsSame = false;
	private float mDestPosX = 0f;

	/// <summary>
	/// Set in Initialize by a scene search; it stays null if no TopUserInfo exists, and
	/// RefreshTopUserInfo depends on it.
	/// </summary>
	public TopUserInfo aTopUserInfo { get; private set; }


	/// <summary>
	/// Each missing reference is only logged, and Initialize runs regardless.
	/// </summary>
	protected void Awake()
	{
		if (vCategoryRecommend.CheckInspector() == false)
		{
			Logger.LogError("vCategoryRecommend is empty - " + this);
		}
		if (vCategoryRandomOffer.CheckInspector() == false)
		{
			Logger.LogError("vCategoryRandomOffer is empty - " + this);
		}
		if (vCategoryCharacter.CheckInspector() == false)
		{
			Logger.LogError("vCategoryCharacter is empty - " + this);
		}
		if (vCategoryPackage.CheckInspector() == false)
		{
			Logger.LogError("vCategoryPackage is empty - " + this);
		}
		if (vCategoryGold.CheckInspector() == false)
		{
			Logger.LogError("vCategoryGold is empty - " + this);
		}
		if (vCategoryDiamond.CheckInspector() == false)
		{
			Logger.LogError("vCategoryDiamond is empty - " + this);
		}
		if (vHorizontalScrollSnap == null)
		{
			Logger.LogError("vHorizontalScrollSnap is empty - " + this);
		}
		if (vRandomOfferHorizontal == null)
		{
			Logger.LogError("vRandomOfferHorizontal is empty - " + this);
		}
		if (vScrollRect == null)
		{
			Logger.LogError("vScrollRect is empty - " + this);
		}
		if (vCoolingOff == null)
		{
			Logger.LogError("vCoolingOff is empty - " + this);
		}

		Initialize();
	}

	protected void Start()
	{
	}

	protected void Update()
	{
		// Rewrites the offer title every frame so it follows swipes of the scroll snap. This is
		// skipped when the offer section is hidden.
		if (vCategoryRandomOffer.vRoot.activeSelf == true)
		{
			vCategoryRandomOffer.SetTitle(vHorizontalScrollSnap.CurrentPageObject());
		}
	}

	protected void OnEnable()
	{
		// Rebuilds all categories each time the panel is shown. The scroll position is set after a
		// delay so that the layout exists first.
		RefreshShopInfo();

		StartCoroutine(_InitSliderValue());
	}

	protected void OnDisable()
	{
	}

	public void OnClickPrevRandomOffer()
	{
		Logger.Log("OnClickPrevRandomOffer - " + this);
	}

	public void OnClickNextRandomOffer()
	{
		Logger.Log("OnClickNextRandomOffer - " + this);
	}

	public PVPLobbyMgr.ELobbyMenuType GetMenuType()
	{
		return PVPLobbyMgr.ELobbyMenuType.Shop;
	}

	public void SetActive(bool pActive)
	{
		gameObject.SetActive(pActive);
	}

	/// <summary>
	/// Reduces to Screen.width * (shop index - target index). For a width of 1080 and a target one
	/// index above the shop's, this gives -1080, so the panel sits one screen to the left. When the
	/// shop itself is the target, it gives 0.
	/// </summary>
	private float _GetSlidePosition(int pMenuIdx)
	{
		return Screen.width * ((int)GetMenuType() - 2) - Screen.width * (pMenuIdx - 2);
	}

	public void MoveMenuObject(PVPLobbyMgr.ELobbyMenuType pMenuType)
	{
		// The panel is activated first when it is the target, because a coroutine can only be
		// started on an active GameObject.
		mTestIsSame = pMenuType == GetMenuType();
		if (mTestIsSame == true)
		{
			SetActive(true);
		}

		// A non-target panel that is already hidden stays hidden and does not slide.
		if (gameObject.activeSelf == true)
		{
			float lPosX = _GetSlidePosition((int)pMenuType);
			StartCoroutine(MoveObject(lPosX));
		}
	}

	/// <summary>
	/// t grows by four times the frame time, so the slide takes about a quarter of a second.
	/// Vector3.Lerp clamps t, so the last frame lands exactly on the destination.
	/// </summary>
	private IEnumerator MoveObject(float pPosX)
	{
		mDestPosX = pPosX;
		Vector3 myPos = gameObject.transform.localPosition;

		Vector3 lVecDestPos = new Vector3(mDestPosX, 0f, 0f);

		float t = 0f;
		while (t < 1f)
		{
			t += Time.deltaTime * 4f;

			gameObject.transform.localPosition = Vector3.Lerp(myPos, lVecDestPos, t);

			yield return null;

			if (t >= 1) break;
		}

		// Hides the panel after the slide when it was not the target.
		SetActive(mTestIsSame);
	}

	public void OpenPurchaseGoldDiaPopup(GameShopData.ShopItem pShopItem)
	{
		// Sets the guard before the popup is created and hands it this panel so it can call back.
		// Later calls are ignored until aIsShowPopup is false again.
		if (aIsShowPopup) return;
		aIsShowPopup = true;

		PurchaseGoldDiaPopup lPopup = ObjectUtil.InstantiateComponentObject<PurchaseGoldDiaPopup>("Prefabs0/Shop/Popup_PurchaseGoldDia");
		lPopup.Init(pShopItem, this);
	}

	public void OpenPurchasePackagePopup(GameShopData.ShopItem pShopItem)
	{
		if (aIsShowPopup) return;
		aIsShowPopup = true;
		PurchasePackagePopup lPopup = ObjectUtil.InstantiateComponentObject<PurchasePackagePopup>("Prefabs0/Shop/Popup_PurchasePackage");
		lPopup.Init(pShopItem, this);
	}

	public void OpenPurchaseCharPopup(GameShopData.ShopItem pShopItem)
	{
		if (aIsShowPopup == true) return;
		aIsShowPopup = true;

		var lPopup = PurchaseCharPopup.Create() as PurchaseCharPopup;
		// The callback refreshes the top user info and rebuilds the shop.
		lPopup.Init(pShopItem, () =>
		{
			RefreshTopUserInfo();
			RefreshShopInfo();
		}, this);
	}

	public void OpenGotoShopPopup()
	{
		GotoShopPopup.Create();
	}

	public void Initialize()
	{
		_InitRecommend();
		_InitRandomOffer();
		_InitCharacter();
		_InitPackage();
		_InitGold();
		_InitDiamond();

		aTopUserInfo = FindObjectOfType<TopUserInfo>();

		vCoolingOff.UpdateShopCoolingOff();
	}

	public void PurchaseFail()
	{
		// The handler runs for any button state. It requests the item list again and stores it
		// only on error code 0, but it rebuilds the view either way, so a failed request redraws
		// from the stored data.
		CommonPopup.MessageBox("구매 실패. 상점 정보를 갱신합니다..", "Popup_Refresh_Shop_Info",
			UIPopupState.OK, UIPopupImageList.WARNING, null, delegate(UIPopupState state)
			{
				GameManager.main.vHttpNetwork.Request_ShopItemList((int pShopItemListError, object pShopItemInfo) =>
				{
					if (pShopItemListError == 0)
					{
						GameManager.main.vGameShopData.RecvShopItemInfo(pShopItemInfo);
					}
					RefreshShopInfo();
				});
			});
	}
	
	public void RefreshShopInfo()
	{
		// Offer items are created fresh in each _InitRandomOffer, so the old ones are destroyed
		// and removed from the scroll snap first. Otherwise pages would pile up under
		// vRandomOfferHorizontal.
		if (vCategoryRandomOffer.vRoot.activeSelf == true)
		{
			for (int i = 0 ; i < vCategoryRandomOffer.vShopItem.Length; i++)
			{
				ShopRandomOfferItem lItem = vCategoryRandomOffer.vShopItem[i];
				if (lItem != null)
				{
					Destroy(lItem.gameObject);
				}
				vCategoryRandomOffer.vShopItem[i] = null;
			}
			vCategoryRandomOffer.vShopItem = null;

			if (vHorizontalScrollSnap.ChildObjects.Length > 0)
			{
				var lChildObjects = new GameObject[vHorizontalScrollSnap.ChildObjects.Length];
				vHorizontalScrollSnap.RemoveAllChildren(out lChildObjects);
			}
		}

		Initialize();
	}

	public IEnumerator FocusCategory()
	{
		yield return new WaitForSeconds(0.3f);
		vScrollRect.verticalNormalizedPosition = 0.54f;
	}

	public IEnumerator RefreshOffer()
	{
		// Waits briefly after the new pages are added. It then sets the title and toggles the snap
		// object off and on so its enable-time handling runs again with the current children.
		yield return new WaitForSeconds(0.01f);
		vCategoryRandomOffer.SetTitle(vHorizontalScrollSnap.CurrentPageObject());
		vHorizontalScrollSnap.gameObject.SetActive(false);
		vHorizontalScrollSnap.gameObject.SetActive(true);
	}

	public void RefreshTopUserInfo()
	{
		aTopUserInfo.SetUserInfo();
	}

	public void OnRecvPurchaseResult(GameShopData.ShopItem pShopItem, object pResult)
	{
		// The item's state and the free-gold reset time are updated before any per-type reward
		// handling.
		GameShopData.PurchaseResultData lResultData = GameShopData.PurchaseResultData.GetInstance(pResult);

		pShopItem.Init(lResultData.aShopItem);
		GameManager.main.vGameShopData.SetFreeGoldResetTime(lResultData.aLastFreeGoldTime);
		Logger.Log("OnRecvPurchaseResult - add_gold - " + lResultData.aAddGold + ", add_dia - " + lResultData.aAddDiamond);

		if (pShopItem.aItemNameTextCode == "Name_Gold_Free")
		{
			GameManager.main.vAnalytics.LogFreeGoldPathShop();
		}
		else
		{
			GameManager.main.vAnalytics.LogPurchaseItem(pShopItem.aJumpShopItemSpec.aItemDesc);
		}

		// Cash-paid items also log a first-purchase analytics event.
		if (pShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash)
		{
			GameManager.main.vAnalytics.LogFirstPurchase();
		}

		switch (pShopItem.aShopItemType)
		{
			case GameShopData.E_SHOP_ITEM_TYPE.Gold:
			case GameShopData.E_SHOP_ITEM_TYPE.Diamond:
			{
				GameManager.main.vGameShopData.RecvGoldDiaReward(lResultData.aLastFreeGoldTime
					, lResultData.aGold, lResultData.aDiamond, lResultData.aPayDiamond);
			}
			break;
			// The gold and diamond totals are read before RecvGoldDiaReward applies the server
			// values. This lets the reward popup show the old amounts next to the added ones.
			case GameShopData.E_SHOP_ITEM_TYPE.RandomBox:
			{
				int lBeforeGold = GameManager.main.vUserData.aGold;
				int lBeforeDiamond = GameManager.main.vUserData.aTotalCash;

				GameManager.main.vGameShopData.RecvGoldDiaReward(lResultData.aLastFreeGoldTime
					, lResultData.aGold, lResultData.aDiamond, lResultData.aPayDiamond);

				ShopOfferRewardPopup lPopup = ObjectUtil.InstantiateComponentObject<ShopOfferRewardPopup>("Prefabs0/Popup/Popup_ShopOfferReward");
				lPopup.Init(lBeforeGold, lBeforeDiamond, lResultData.aAddGold, lResultData.aAddDiamond);
			}
			break;
			// Nothing is done here for character purchases.
			case GameShopData.E_SHOP_ITEM_TYPE.Character:
			break;
			case GameShopData.E_SHOP_ITEM_TYPE.Package:
			{
				int lBeforeGold = 0;
				int lBeforeDiamond = 0;

				// OnRecvBoxRewardUserInfo gives the gold and diamond totals from before the
				// package is applied. The box effect plays only if a BoxRewardOpenMgr exists in
				// the scene.
				GameManager.main.vUserData.OnRecvBoxRewardUserInfo(lResultData.aPackageInfo
					, out lBeforeGold, out lBeforeDiamond);

				// 패키지 상품 보여줌.
				BoxRewardOpenMgr lBoxRewardOpenMgr = FindObjectOfType<BoxRewardOpenMgr>();
				if (lBoxRewardOpenMgr != null)
				{
					lBoxRewardOpenMgr.StartBoxEffect(pShopItem.aJumpBoxRewardSpec.aBoxPrefabId
						, lBeforeGold, lBeforeDiamond
						, lResultData.aPackageInfo);
				}
			}
			break;
		}
	}

	#region Private Region
	private void _InitRecommend()
	{
		List<GameShopData.ShopItem> lShopItemList = GameManager.main.vGameShopData.GetItemList(GameShopData.E_SHOP_CATEGORY.Recommend);
		_InitCategory(lShopItemList, vCategoryRecommend.vShopItem);
	}

	private void _InitRandomOffer()
	{
		// With the Korean language, the offer section is hidden, no items are built, and the
		// existing vShopItem array is left untouched.
		var lTypeValue = LocalizingTable.GetLocalizingLanguage();
		if (lTypeValue == LocalizingLanguage.Korean.ToString())
		{
			vCategoryRandomOffer.vRoot.SetActive(false);
			return;
		}
		else
		{
			vCategoryRandomOffer.vRoot.SetActive(true);
		}

		List<GameShopData.ShopItem> lShopItemList = GameManager.main.vGameShopData.GetItemList(GameShopData.E_SHOP_CATEGORY.RandomOffer);
		vCategoryRandomOffer.vShopItem = new ShopRandomOfferItem[lShopItemList.Count];
		float lOffsetRight = 0;

		for (int i = 0; i < lShopItemList.Count; i++)
		{
			vCategoryRandomOffer.vShopItem[i] = ObjectUtil.InstantiateComponentObject<ShopRandomOfferItem>("Prefabs0/Shop/ShopOfferItem");
			vCategoryRandomOffer.vShopItem[i].gameObject.transform.SetParent(vRandomOfferHorizontal.gameObject.transform);
			vCategoryRandomOffer.vShopItem[i].gameObject.transform.localPosition = Vector3.zero;
			vCategoryRandomOffer.vShopItem[i].gameObject.transform.localScale = Vector3.one;
			vCategoryRandomOffer.vShopItem[i].Init(lShopItemList[i], this);

			// The row is as wide as the sum of its pages; for example, three offers 400 wide each
			// make a row 1200 wide.
			lOffsetRight += vCategoryRandomOffer.vShopItem[i].gameObject.GetComponent<RectTransform>().sizeDelta.x;
		}

		vRandomOfferHorizontal.sizeDelta = new Vector2(lOffsetRight, vRandomOfferHorizontal.sizeDelta.y);

		StartCoroutine(RefreshOffer());
	}

	private void _InitCharacter()
	{
		List<GameShopData.ShopItem> lShopItemList = GameManager.main.vGameShopData.GetItemList(GameShopData.E_SHOP_CATEGORY.Character);
		_InitCategory(lShopItemList, vCategoryCharacter.vShopItem);
	}

	private void _InitPackage()
	{
		List<GameShopData.ShopItem> lShopItemList = GameManager.main.vGameShopData.GetItemList(GameShopData.E_SHOP_CATEGORY.Package);
		_InitCategory(lShopItemList, vCategoryPackage.vShopItem);
	}

	private void _InitGold()
	{
		List<GameShopData.ShopItem> lShopItemList = GameManager.main.vGameShopData.GetItemList(GameShopData.E_SHOP_CATEGORY.Gold);
		_InitCategory(lShopItemList, vCategoryGold.vShopItem);
	}

	private void _InitDiamond()
	{
		List<GameShopData.ShopItem> lShopItemList = GameManager.main.vGameShopData.GetItemList(GameShopData.E_SHOP_CATEGORY.Diamond);
		_InitCategory(lShopItemList, vCategoryDiamond.vShopItem);
	}

	private void _InitCategory(List<GameShopData.ShopItem> pShopItemList, ShopItem[] pShopItem)
	{
		// A short data list is logged as an error but still handled, because the loop below hides
		// the unfilled slots.
		if (pShopItemList.Count < pShopItem.Length)
		{
			Logger.LogError("_InitCategory not matched item count" + this);
		}

		// The loop runs over the fixed slots; a slot with no data item is hidden. Extra data items
		// beyond the slot count are not shown.
		for (int i = 0; i < pShopItem.Length; i++)
		{
			ShopItem lShopItem = pShopItem[i];
			lShopItem.gameObject.SetActive(i < pShopItemList.Count);
			if (i < pShopItemList.Count)
				lShopItem.Init(pShopItemList[i], this);
		}
	}

	private IEnumerator _InitSliderValue()
	{
		// Waits so that the rebuilt layout exists before the scroll position is set.
		yield return new WaitForSeconds(0.1f);
		
		ScrollRect lScrollRect = gameObject.GetComponentInChildren<ScrollRect>();
		if (lScrollRect != null)
		{
			// Only Character scrolls to sCharVerticalPosition; every other category, including the
			// default, scrolls to the top.
			switch (GameManager.main.vGameShopData.aFocusCategory)
			{
				case GameShopData.E_SHOP_CATEGORY.Recommend:
				case GameShopData.E_SHOP_CATEGORY.RandomOffer:
				case GameShopData.E_SHOP_CATEGORY.Package:
				{
					lScrollRect.verticalNormalizedPosition = 1;
				}
				break;
				case GameShopData.E_SHOP_CATEGORY.Character:
				{
					lScrollRect.verticalNormalizedPosition = sCharVerticalPosition;
				}
				break;
				case GameShopData.E_SHOP_CATEGORY.Gold:
				case GameShopData.E_SHOP_CATEGORY.Diamond:
				{
					lScrollRect.verticalNormalizedPosition = 1;
				}
				break;
				default:
				{
					lScrollRect.verticalNormalizedPosition = 1;
				}
				break;
			}
			// Resets the focus after use, so the next opening starts at the top unless a category
			// is set again.
			GameManager.main.vGameShopData.SetFocusCategory(GameShopData.E_SHOP_CATEGORY.Recommend);
		}
	}
	#endregion
}

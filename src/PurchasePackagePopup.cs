/*
 * Shows a package offer, checks whether the player can pay for it, and runs the purchase when the
 * button is pressed. Init must run before OnClickPurchase, because it stores the item and the shop
 * and builds aOnResponseDelegate. A purchase takes one of two paths. Items paid in Cash go to
 * vBribevelPlus.Purchase first, and the store result is then sent to the server. All other items
 * go to the server directly. Both paths end in the shared delegate, which finishes any store
 * transaction, reports the result to LobbyMenuShop and closes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 패키지 구매 팝업
public class PurchasePackagePopup : PopUpManagerObject
{
	/// <summary>
	/// Set only by Init and read by both request paths and by the response delegate.
	/// </summary>
	public GameShopData.ShopItem aShopItem { get; private set; }
	/// <summary>
	/// Blocks repeated clicks while a request is pending, and only OnClickDestroy resets it.
	/// </summary>
	public bool aIsPurchasing { get; private set; }
	public LobbyMenuShop aLobbyMenuShop { get; private set; }
	/// <summary>
	/// Starts true in Awake, and Init can only clear it when the balance is below the price or set
	/// it back for free items.
	/// </summary>
	public bool aIsAvailable { get; private set; }
	public Color32 aDisableColor { get; private set; }
	/// <summary>
	/// Built once in Init and used as the callback for both the direct server purchase and the
	/// in-app verification request.
	/// </summary>
	public GameNetworkProtocol.OnResponseDelegate aOnResponseDelegate { get; private set; }
	/// <summary>
	/// Holds the raw store result from a successful Cash purchase, so the delegate can later read
	/// transaction_id and pay_id from it.
	/// </summary>
	public string aInAppInfo { get; private set; }

	#region 외부노출 UI 변수들 (vSomething명명규칙)
	public Image  	vIconTreasureBox;			// 보물상자 이미지
	public Text		vGoldAmount;				// 골드 수량
	public Text		vDiaAmount;					// 에르테라 수량
	public Text		vAccAmount;					// 악세사리 갯수
	
	public Text		vTextItemName;				// 아이템 이름
	public Image	vIconPrice;					// 아이템 가격 이미지
	public Text		vTextPrice;					// 아이템 가격 

	public Sprite	vIconPriceGold;				// 아이템 구입가격 Icon ( Gold )
	public Sprite	vIconPriceDiamond;			// 아이템 구입가격 Icon ( Diamond )

	public Image	vIconAcc;					// 악세사리 Icon
	/// <summary>
	/// Indexed directly by the accessory grade (aMinGrade), so it needs one entry per grade that
	/// occurs.
	/// </summary>
	public Sprite[]	vIconAccList;				// 악세사리 Icon image 배열 - 1 짭~ 5 에픽

	public Button	vPurchaseButton;			// 구입 버튼
	public AudioClip 	vOpenSound;					// 오픈 사운드
	
	/// <summary>
	/// Also indexed by aMinGrade, so its five entries cover grades 0 to 4, and the chosen colour
	/// reaches the accessory label as an RGBA hex string.
	/// </summary>
	private Color32[] sGradeColorForBox = {		// On Resource Result UI -> Treasure Box Acc Grade Color
		new Color32(238, 191, 159, 255),			// FF phase i
		new Color32(200, 246, 102, 255),			// FF phase ii
		new Color32(79, 232, 255, 255),				// FF phase iii
		new Color32(206, 100, 255, 255),			// FF phase iv
		new Color32(255, 200, 69, 255)				// FF phase v
	};
	#endregion

	#region 기본 사이클 함수
	/**
	 * @brief 
	 */
	void Awake()
	{
		if ( vIconTreasureBox == null )
		{
			Logger.LogError( "vIconTreasureBox is empty - " + this );
		}
		if ( vGoldAmount == null )
		{
			Logger.LogError( "vGoldAmount is empty - " + this );
		}
		if ( vDiaAmount == null )
		{
			Logger.LogError( "vDiaAmount is empty - " + this );
		}
		if ( vAccAmount == null )
		{
			Logger.LogError( "vAccAmount is empty - " + this );
		}
		if ( vTextItemName == null )
		{
			Logger.LogError( "vTextItemName is empty - " + this );
		}
		if ( vIconPrice == null )
		{
			Logger.LogError( "vIconPrice is empty - " + this );
		}
		if ( vTextPrice == null )
		{
			Logger.LogError( "vTextPrice is empty - " + this );
		}
		if ( vIconPriceGold == null )
		{
			Logger.LogError( "vIconPrice is empty - " + this );
		}
		if ( vIconPriceDiamond == null )
		{
			Logger.LogError( "vTextPrice is empty - " + this );
		}
		if ( vIconAcc == null )
		{
			Logger.LogError( "vIconAcc is empty - " + this );
		}
		if ( vOpenSound == null )
		{
			Logger.LogError( "vOpenSound is empty - " + this );
		}
		
		
		// Colour that Init gives the price text when the player cannot afford the item.
		aDisableColor = new Color32((byte)255, (byte)81, (byte)81, (byte)255);
		aIsPurchasing = false;
		aIsAvailable = true;
	}

	/**
	 * @brief
	 */
	void Start()
	{
	}

	/**
	 * @brief 
	 */
	void Update()
	{
	}
	#endregion
	
	#region virtual 팝업 함수
	/**
	 * @brief 
	 */
	public override void OnClickDestroy()
	{
		// Tells the shop that no popup is open any more, which relies on Init having set
		// aLobbyMenuShop.
		aLobbyMenuShop.aIsShowPopup = false;
		aIsPurchasing = false;
		base.OnClickDestroy();
	}
	#endregion

	#region 이벤트 함수
	/**
	 * @brief 패키지 구입 버튼
	 */
	public void OnClickPurchase()
	{
		Logger.Log( "OnClickPurchase() - " + this );

		// Checked before the purchasing flag, so an unaffordable item closes this popup and sends
		// the player to the shop popup instead.
		if( aIsAvailable == false )
		{
			OnClickDestroy();
			
			aLobbyMenuShop.OpenGotoShopPopup();
			return;
		}
		
		if ( aIsPurchasing == true )
		{
			return;
		}
			
		aIsPurchasing = true;
		// Every result path in this class closes the popup, so the button is not turned back on
		// here.
		vPurchaseButton.enabled = false;
		
		// Cash items go through the store first, while every other pay type is bought straight
		// from the server.
		if ( aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash )
		{
			_RequestDRAREBEXPurchase();
		}
		else
		{
			_RequestBuyShopItem();
		}
	}
	#endregion

	#region 외부 노출 함수
	/**
	 * @brief 패키지 구입 팝업 ( 패키지 목록 팝업 )
	 * @param pShopItem 구입할 아이템
	 */
	public void Init( GameShopData.ShopItem pShopItem, LobbyMenuShop pLobbyMenuShop )
	{
		aShopItem = pShopItem;
		aLobbyMenuShop = pLobbyMenuShop;
			
		vTextItemName.GetComponent<LocalizingText>().aKey = aShopItem.aItemNameTextCode;
			
		// Default price text with comma grouping; the Cash branch replaces it with the price
		// string from the store.
		vTextPrice.text = StringBuilderUtil.get.GetNumberComma( aShopItem.aPrice );
		if ( aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash )
		{
			vIconPrice.gameObject.SetActive( false );
			vTextPrice.alignment = TextAnchor.MiddleCenter;
			vTextPrice.text = GameManager.main.vBribevelPlus.GetPrice( aShopItem.aStoreProductKey );
		}
		else if ( aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.DIAMOND )
		{
			vIconPrice.sprite = vIconPriceDiamond;
			// Diamond items are checked against aTotalCash rather than a separate diamond field.
			if ( GameManager.main.vUserData.aTotalCash < aShopItem.aPrice )
			{
				aIsAvailable = false;
			}
		}
		else
		{
			// Any pay type that is neither Cash nor DIAMOND is shown and checked as gold.
			vIconPrice.sprite = vIconPriceGold;
			if ( GameManager.main.vUserData.aGold < aShopItem.aPrice )
			{
				aIsAvailable = false;
			}	
		}

		// Runs after the pay-type branches, so the free label replaces whatever price text they
		// set, including the store price for Cash items.
		if ( aShopItem.aPrice <= 0 )
		{
			aIsAvailable = true;
			vIconPrice.gameObject.SetActive( false );
			vTextPrice.alignment = TextAnchor.MiddleCenter;
			vTextPrice.text = LocalizingTable.get.GetLocalizingText( "Purchase_Price_Free" );
		}
		
		// Only the colour changes here; availability is not checked again if the balance changes
		// while the popup is open.
		if ( aIsAvailable == false )
		{
			vTextPrice.color = aDisableColor;
		}


		if ( aShopItem.aJumpBoxRewardSpec != null )
		{
			InitBoxInfo( aShopItem.aJumpBoxRewardSpec );
		}
		
		// The lambda captures this popup, and pError 0 means success.
		aOnResponseDelegate = (
			int pError, 
			object pResult ) =>
		{
			Dictionary<string, object> i_result = (Dictionary<string, object>)pResult;
			if (  pError == 0 )
			{
				// For Cash items, the store transaction is finished with the ids from aInAppInfo,
				// and the purchase is tracked with the product id and the item price.
				if ( aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash )
				{
					string i_IAB = aInAppInfo;
					if ( string.IsNullOrEmpty( i_IAB ) == false)
					{
						CombatJson.JSONObject i_json_data = new CombatJson.JSONObject( i_IAB );
						GameManager.main.vBribevelPlus.FinishPurchase( i_json_data.GetField( "transaction_id" ).s, i_json_data.GetField( "pay_id" ).s );

						string i_store_productkey_s = i_json_data.GetField( "store_product_id" ).s;
						AppsFlyerTrackerCallbacks.main.TrackPurchaseEvent( i_store_productkey_s, aShopItem.aPrice.ToString( ) );
					}

				}

				// The shop gets the result first, then the popup closes and resets its flags, and
				// the shop list is refreshed last.
				aLobbyMenuShop.OnRecvPurchaseResult( aShopItem, i_result );
				OnClickDestroy();
				aLobbyMenuShop.RefreshShopInfo( );
			}
			else
			{
				OnClickDestroy();

				// This code also finishes the pending store transaction before the failure is
				// shown.
				if (pError == 8008)
				{
					CombatJson.JSONObject i_json_data = new CombatJson.JSONObject(aInAppInfo);
					GameManager.main.vBribevelPlus.FinishPurchase(i_json_data.GetField("transaction_id").s, i_json_data.GetField("pay_id").s);
				}

				// The listed codes go to the shop's PurchaseFail handler; any other code opens a
				// generic error box that shows the code.
				if( pError == 8002 ||
					pError == 8004 ||
					pError == 8007 ||
					pError == 8008 )
				{
					aLobbyMenuShop.PurchaseFail( );
				}
				else
				{
					CommonPopup.MessageBox(
						"code : [ " + pError + "]",
					    "Popup_UnKnown_Error",
					    UIPopupState.OK,
					    UIPopupImageList.WARNING,null,
					(
						UIPopupState state ) =>
					{
					    Logger.Log( "purchase failed - err - " + pError );
					});
				}
			}
		};
		
		StartCoroutine( PlayOpenSound( ) );
	}
	
	/**
	 * @brief 보물 상자 정보 
	 * */
	public void InitBoxInfo( JumpBoxRewardSpec pJumpBoxRewardSpec ) 
	{
		vIconTreasureBox.sprite = Spawner.sGetTreasureBoxSprite( pJumpBoxRewardSpec.aBoxPrefabId );

		int i_gold_count = 0;
		int i_dia_count = 0;
		int i_acc_count = 0;
		string i_acc_grade = string.Empty;

		// Each entry is passed to GetSpec as an item spec id, and ids with no spec are logged and
		// skipped.
		foreach( int i_reward_count in pJumpBoxRewardSpec.aRewardList )
		{
			JumpItemSpec i_jump_item_spec = CSVTableSingleton<JumpItemSpecTable>.get.GetSpec( i_reward_count );
			if ( i_jump_item_spec == null )
			{
				Logger.Log( "JumpItemSpec was not found - id - " + i_reward_count + " - " + this );
				continue;
			}

			
			// Totals add up aMaxValue, so two gold entries of 100 and 250 display as 350.
			if ( i_jump_item_spec.aType == 0 )					// 골드
			{
				i_gold_count = i_gold_count + i_jump_item_spec.aMaxValue;
			}
			else if ( i_jump_item_spec.aType == 1 )				// 에르테라
			{
				i_dia_count = i_dia_count + i_jump_item_spec.aMaxValue;
			}
			else if ( i_jump_item_spec.aType == 2 )				// 악세사리
			{
				// The icon and label are rewritten for every accessory that has a gacha spec, so
				// the last one wins; with grades 1, 1, 3 the icon shows grade 3 and the count is
				// 3.
				i_acc_count += 1;
				JumpAccGachaSpec pJumpAccGachaSpec = CSVTableSingleton<JumpAccGachaSpecTable>.get.GetSpec( i_jump_item_spec.aAccGachaId );  
				if ( pJumpAccGachaSpec != null )
				{
					i_acc_grade = GetAccGradeLocalizingKey( pJumpAccGachaSpec.aMinGrade );

					if ( vIconAccList[pJumpAccGachaSpec.aMinGrade] != null )
					{
						vIconAcc.sprite = vIconAccList[pJumpAccGachaSpec.aMinGrade];
					}
					
					if ( string.IsNullOrEmpty( i_acc_grade) == false )
					{
						// The localized text is used as a format string that receives the grade
						// colour hex and the running accessory count.
						vAccAmount.text = string.Format( LocalizingTable.get.GetLocalizingText( i_acc_grade ), ColorUtility.ToHtmlStringRGBA( sGradeColorForBox[ pJumpAccGachaSpec.aMinGrade ] ), i_acc_count);
					}
				}
			}
		}

		// Gold and diamond labels are always written, even as 0, while the accessory label is
		// written only when an accessory was found.
		vGoldAmount.text = StringBuilderUtil.get.GetNumberComma( i_gold_count );
		vDiaAmount.text = StringBuilderUtil.get.GetNumberComma( i_dia_count );
	}

	/**
	 * @brief 악세사리 등급별 로컬라이징 키 추출
	 * 하드코딩 같은 느낌은 있지만 마침 정보출력도 JumpingQuestPopup OnResReadyForOwned 와 로짗이 같기도 함 
	 * @param pIndex 악세사리 등급(0 ~ 4) *중요!* : JumpAccGachaSpec, JumpingQuestSpec 클래스에 aMinGrade, aMaxGrade 를 말함 ( pJumpAccGachaSpec.aMinGrade )
	 * @return 로컬라이징 키 리턴 
	 */
	public string GetAccGradeLocalizingKey( int pIndex )
	{
		// For example, grade 2 gives the key "Acc_Grade_2".
		return string.Format( "Acc_Grade_{0}", pIndex );
	}
	
	/**
	 * @brief 오픈 사운드 재생
	 */
	public IEnumerator PlayOpenSound()
	{
		// Plays the open sound a quarter second after Init starts this coroutine.
		yield return new WaitForSeconds( 0.25f );	
		SoundManager.main.PlayFx(vOpenSound);
	}
	
	#endregion

	#region 기타 함수들 (_PrivateMethod명명규칙)
	/**
	 * @brief 골드, 다이아 팩 구입 요청
	 */
	private void _RequestBuyShopItem()
	{
		// Sends the item's category, type, index, count and price, and the server reply comes back
		// through the shared delegate.
		GameManager.main.vHttpNetwork.Request_BuyShopItem( 
			(int)aShopItem.aShopCategory,
			(int)aShopItem.aShopItemType, 
			aShopItem.aShopItemIndex,
			aShopItem.aItemKind1Count,
			aShopItem.aPrice,
			aOnResponseDelegate );
	}
	
	/**
	 * @brief 패키지 구입 요청
	 */
	private void _RequestDRAREBEXPurchase( )
	{
		// The payload is built from the same fields as the direct server request and travels with
		// the store purchase.
		string i_payload = GameManager.main.vGameShopData.GetUserPayLoad( (int)aShopItem.aShopCategory,(int)aShopItem.aShopItemType, aShopItem.aShopItemIndex, aShopItem.aItemKind1Count, aShopItem.aPrice );
		
		GameManager.main.vBribevelPlus.Purchase( aShopItem.aStoreProductKey,
			i_payload,
			(
				int pResponseCode, 
				string pStoreProductKey, 
				string pResultValue ) =>
			{
				// If the store answers for a different product, the popup closes and an error box
				// is shown without contacting the server.
				if ( pStoreProductKey.Equals(aShopItem.aStoreProductKey) == false )
				{
					OnClickDestroy();
					CommonPopup.MessageBox(
						"not matched store key",
						"Popup_UnKnown_Error",
						UIPopupState.OK,
						UIPopupImageList.WARNING,null,
					(
						UIPopupState state ) =>
					{
					    Logger.Log( "store key - " + aShopItem.aStoreProductKey + " - return store key - " + pStoreProductKey );
					});
				    return;
				}
				
				if (pResponseCode == 0)
				{
					// The result is stored before the verification request because the delegate
					// reads it when the server replies.
					aInAppInfo = pResultValue;
					GameManager.main.vHttpNetwork.Request_BuyDRAREBEXInApp( pResultValue, aOnResponseDelegate );
				}
				else
				{
					CombatJson.JSONObject jd3 = new CombatJson.JSONObject( pResultValue );
                    int i_code = 999;
                    // TryParse writes 0 when parsing fails, so an unreadable code ends up with the
                    // general failure message.
                    int.TryParse( jd3.GetField( "result_code" ).s, out i_code );
                    string i_msg = "결제가 실패했습니다.";
                    string i_localize_string = "Popup_IAB_Fail";
                    // Only this code selects the cancel text; every other code keeps the failure
                    // text.
                    if ( i_code == 20000 )
                    {
                        i_msg = "결제가 취소되었습니다.";
                        i_localize_string = "Popup_IAB_Cancel";
                    }
                    
                    OnClickDestroy();
                    CommonPopup.MessageBox(
                        i_msg,
                        i_localize_string,
                        UIPopupState.OK,
                        UIPopupImageList.WARNING);
				}
			});
	}
	#endregion
}

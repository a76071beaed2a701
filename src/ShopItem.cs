using UnityEngine;
using UnityEngine.UI;

/**
 * @brief 아이템 샵 - 마켓
 */
public class ShopItem : MonoBehaviour
{
	public GameShopData.ShopItem aShopItem { get; private set; }		// 아이템 샵 클래스
	public LobbyMenuShop aLobbyMenuShop { get; private set; }			// 아이템 샵 메뉴 스크립트
	public GameObject aActivePanel { get; private set; }				// 구매 패널
	public bool aImageGrayStatus { get; private set; }

	#region 외부 노출 UI 변수들 (vSomething명명규칙)
	public Color32		vFreeLabelColor = new Color32((byte)181, (byte)240, (byte)0, (byte)255);   // 무료 버튼

	/// <summary>
	/// Each ItemBG, ItemSpecial and ItemBottom group checks its own Inspector references. Awake
	/// calls these checks, so the groups themselves must be assigned or Awake throws.
	/// </summary>
	[System.Serializable]
	public class ItemBG
	{
		public Image 	vImageBg;		// 아이템 베경 이미지

		public Sprite 	vBG_01; // 아이템 배경(노멀)
		public Sprite 	vBG_02; // 다이아몬드 배경(빨강)
		public Sprite 	vBG_03; // 추천 배경(브라운)
		public Sprite 	vBG_04; // 랜덤 오퍼 배경(노랑)
		public bool CheckInspector()
		{
            if ( vImageBg == null ||
                 vBG_01 == null ||
                 vBG_02 == null ||
                 vBG_03 == null ||
                 vBG_04 == null  )
			{
				return false;
			}
			return true;
		}
	}
	public ItemBG vItemBg = null; 	// 아이템 배경 모아놓은 클래스
	[System.Serializable]
	public class ItemSpecial
	{
		public GameObject 	vPanelSpecial;		// 디스카운트 및 남은시간 출력할 Panel
		public GameObject	vPanelRemainTime;	// 남은시간 Panel
		public GameObject	vPanelDisCount;		// 할인 퍼센트 Panel
		public GameObject	vPanelLimitCount;	// 구매제한 수량 Panel

		public Text 		vTextRemainTime;	// 남은시간 Text
		public Text 		vTextDisCount;		// 할인 퍼센트 Text

		public Text 		vTextLimitCount;	// 구매제한 Text ( #/# )
		public bool CheckInspector()
		{
			if ( vPanelSpecial == null ||
			     vPanelRemainTime == null ||
			     vPanelDisCount == null ||
			     vTextRemainTime == null ||
			     vTextDisCount == null ||
			     vPanelLimitCount == null ||
			     vTextLimitCount == null)
			{
				return false;
			}
			return true;
		}


		public void SetLimitCount( int pCurrentCount, int pMaxCount )
		{
			vTextLimitCount.text = LocalizingTable.get.GetLocalizingText( "Shop_Item_Buy_Count" ) + " " + pCurrentCount + "/" + pMaxCount;  //	"Shop_Item_Buy_Count" = "구매 제한" 2019.07.25
		}
	}
	public ItemSpecial vItemSpecial = null;
	
	[System.Serializable]
	public class ItemBottom
	{	
		public GameObject 	vPanelBottom;		// 아이템 정보 출력 공간
		public GameObject	vIconNew;			// New 아이콘 ( 신규 아이템 or N개 연속 무료 )

		public GameObject	vPanelPrice;		// 가격(다이아 or 골드) 출력  & 수량 출력 공간
		public Image 		vIconPrice;			// 가격 종류별 Icon
		public Text			vTextPrice;			// 구매품목 가격

		// 가격 종류별 Icon image
		public Sprite vIconDiamond;
		public Sprite vIconGold;
		public bool CheckInspector()
		{
			if ( vPanelBottom == null ||
			     vIconNew == null ||
			     vPanelPrice == null ||
			     vIconPrice == null ||
			     vTextPrice == null ||
			     vIconDiamond == null ||
			     vIconGold == null)
			{
				return false;
			}
			return true;
		}
	}
	public ItemBottom vItemBottom = null;						// 아이템 정보 출력 관련 컨트롤 항목 모아놓은 클래스

	public Text 		vTextItemName;							// 아이템 이름
    public Button       vButtonBuy;                             // 아이템 구매 버튼

    // 판매 아이템 종류
    public GameObject 	vPanelCharacter;						// 캐릭터 구매 공간
    public GameObject 	vPanelGold;								// 골드 구매 공간     ( 골드 팩 )
    public GameObject	vPanelDiamond;							// 다이아 구매 공간	  ( 다이아 팩 )		  
    public GameObject 	vPanelPackage;							// 패키지  구매 공간	  ( 보물상자, 악세사리 팩 )	

	#endregion

	#region 기본 사이클 함수
	void Awake()
	{
        if ( vItemBg.CheckInspector() == false )
        {
            Logger.LogError( "vItemBg is empty - " + this );
        }
        if (vTextItemName == null)
        {
            Logger.LogError("vTextItemName is empty - " + this);
        }
	    if (vButtonBuy == null)
	    {
		    Logger.LogError("vButtonBuy is empty - " + this);
	    }
		
	    if ( vItemSpecial.CheckInspector() == false )
	    {
		    Logger.LogError( "vItemSpecial is empty - " + this );
	    }
		
	    if ( vItemBottom.CheckInspector() == false )
	    {
		    Logger.LogError( "vItemBottom is empty - " + this );
	    }
	}

	// Use this for initialization  
    void Start()
    {

    }

    void Update()
    {
		// Both checks run every frame so the tile follows changes in buy count, availability and
		// remaining time while it is on screen.
		_CheckGrayStatus();		// 아이템 구매가능 여부 확인
		_UpdateExpireTime();	// 스페셜 패키지 유효시간 갱신

    }
	#endregion 
	
	#region UI 클릭 함수들 (OnClickSomething명명규칙)
	/**
	 * @brief 아이템 구매 버튼
	 * */
	public void OnClickPurchase()
	{
		Logger.Log( "OnClickPurchase - " + aShopItem.aShopItemType + " - " + this );

		if ( aShopItem.aShopItemType == GameShopData.E_SHOP_ITEM_TYPE.Diamond || 
		     aShopItem.aShopItemType == GameShopData.E_SHOP_ITEM_TYPE.Gold )
		{
			
			aLobbyMenuShop.OpenPurchaseGoldDiaPopup( aShopItem );
		}
		else if ( aShopItem.aShopItemType == GameShopData.E_SHOP_ITEM_TYPE.Package )
		{
			aLobbyMenuShop.OpenPurchasePackagePopup( aShopItem);
		}
		else
		{
			// Characters can only be bought after the full tutorial or tutorial step 90 is
			// cleared.
			if ( GameManager.main.vUserData.IsClearTutorial() == false 
				 && GameManager.main.vUserData.GetTutorialClearInfo( 90 ) == false )
			{
				CommonPopup.MessageBox("훈련을 완료해야 구입 할 수 있습니다!",
					"Popup_Purchase_Char_Except_Msg",
					UIPopupState.OK,
					UIPopupImageList.NONE );
				return;
			}
			
			// 캐릭터 - 구매할 캐릭 및 골드 갯수 출력 후 구매
			aLobbyMenuShop.OpenPurchaseCharPopup( aShopItem );
		}
	}
	#endregion
	
	#region 외부 노출 함수들 (PublicMethod명명규칙)
	/**
	 * @brief 아이템 배경 지정 & 아이템 구성 설정(캐릭터/골드/다이아/패키지)
	 * @param pShopItem			표시할 아이템
	 * @param pLobbyMenuShop	아이템 샵 메뉴 스크립트
	 */
	public void Init( GameShopData.ShopItem pShopItem, LobbyMenuShop pLobbyMenuShop)
	{
		aShopItem = pShopItem;
		aLobbyMenuShop = pLobbyMenuShop;
		_SetItemBG();
		_SetContent();
	}

	/// <summary>
	/// 배경 셋팅
	/// </summary>
	private void _SetItemBG( )
	{
		Sprite	i_bg;

		switch ( aShopItem.aShopCategory )
		{
			case GameShopData.E_SHOP_CATEGORY.Character:
			case GameShopData.E_SHOP_CATEGORY.Gold:
			case GameShopData.E_SHOP_CATEGORY.Package:
				i_bg = vItemBg.vBG_01;
				break;

			case GameShopData.E_SHOP_CATEGORY.Recommend:
				i_bg = vItemBg.vBG_03;
				break;

			case GameShopData.E_SHOP_CATEGORY.RandomOffer:
				i_bg = vItemBg.vBG_04;
				break;

			case GameShopData.E_SHOP_CATEGORY.Diamond:
				i_bg = vItemBg.vBG_02;
				break;
			default:
				i_bg = vItemBg.vBG_01;
		        break;
		}
		
		vItemBg.vImageBg.sprite = i_bg;
	}

	/**
	 * @brief 아이템 : 종류별 구매 공간 설정 ( 캐릭터/골드/다이아/패키지 )
	 * * 패키지 뷰 관련 - 오픈하는 팝업에 입력하는 것과 겹치지 않을까 고민중... ( 20190626 )*
	 */
	private void _SetContent( )
	{
		// Only category 0 checks all four content panels and switches their visibility. For other
		// categories the panels keep their scene state.
		if ( aShopItem.aShopCategory == 0 )
		{
			if ( vPanelCharacter == null )
			{
				Logger.LogError( "_SetContent vPanelCharacter is empty - " + this );
			}
			if ( vPanelGold == null )
			{
				Logger.LogError( "_SetContent vPanelGold is empty - " + this );
			}
			if ( vPanelDiamond == null )
			{
				Logger.LogError( "_SetContent vPanelDiamond is empty - " + this );
			}
			if ( vPanelPackage == null )
			{
				Logger.LogError( "_SetContent vPanelPackage is empty - " + this );
			}
		}
		
		// Item types not listed here leave aActivePanel null. Description panels are still set up,
		// but content and price are skipped.
		switch ( aShopItem.aShopItemType )
		{
			case GameShopData.E_SHOP_ITEM_TYPE.Gold:
				if ( vPanelGold == null )
				{
					Logger.LogError( "_SetContent vPanelGold is empty - " + this );
				}
				aActivePanel = vPanelGold;
				break;

			case GameShopData.E_SHOP_ITEM_TYPE.Diamond:

				if ( vPanelDiamond == null )
				{
					Logger.LogError( "_SetContent vPanelDiamond is empty - " + this );
				}
				aActivePanel = vPanelDiamond;
				break;

			case GameShopData.E_SHOP_ITEM_TYPE.Character:

				if ( vPanelCharacter == null )
				{
					Logger.LogError( "_SetContent vPanelCharacter is empty - " + this );
				}
				aActivePanel = vPanelCharacter;
				break;

			case GameShopData.E_SHOP_ITEM_TYPE.Package:

				if ( vPanelPackage == null )
				{
					Logger.LogError( "_SetContent vPanelPackage is empty - " + this );
				}
				aActivePanel = vPanelPackage;
				break;
		}
		
		_ActiveContent( aActivePanel );
			
		// 아이템 설명
		vItemSpecial.vPanelSpecial.SetActive( true );		// 하단 GameObject( 판매목록 아이템들의 각 항목의 Panel )
		vItemSpecial.vPanelDisCount.SetActive( false );
		vItemSpecial.vPanelRemainTime.SetActive( false );
		vItemSpecial.vPanelLimitCount.SetActive( false );
			
		if ( string.IsNullOrEmpty( aShopItem.aDisplayDisCount ) == false )				//할인율 표시
		{
			vItemSpecial.vPanelDisCount.SetActive( true );
			// Table text stores line breaks as the two characters backslash and n, and these are
			// turned into real newlines here.
			vItemSpecial.vTextDisCount.text = aShopItem.aDisplayDisCount.Replace( "\\n", "\n");
		}
		// aTimeLimit of 1 or more marks a time-limited item. _UpdateExpireTime uses the same rule
		// to skip items whose limit is 0 or less.
		if ( aShopItem.aTimeLimit >= 1 )	 												//	한정판인지 여부
		{
			vItemSpecial.vPanelRemainTime.SetActive( true );
		}
		// The buy-limit label is shown only when a maximum of 1 or more is set, for example "3/5".
		if ( aShopItem.aMaxBuyCount >= 1 )													//	구매제한 수량
		{
			vItemSpecial.vPanelLimitCount.SetActive( true );
			vItemSpecial.SetLimitCount( aShopItem.aCurrentBuyCount, aShopItem.aMaxBuyCount );
		}
		
		if ( aActivePanel == null )
			return;
		ShopItemContent i_content = aActivePanel.GetComponent<ShopItemContent>( );
		i_content.Init( aShopItem );
		vTextItemName.GetComponent<LocalizingText>().aKey = aShopItem.aItemNameTextCode;
		// The content's gray image marks an item that cannot be bought. Its state is cached so
		// _CheckGrayStatus only rebuilds the bottom panel when it changes.
		aImageGrayStatus = i_content.vImageGray.activeSelf;
		
		_SetBottomInfo( aImageGrayStatus );
	}

	/**
	 * @brief 아이템 : 아이템 정보 관련 GameObject 활성화
	 * @param pActiveContent 활성화할 항목
	 */
	private void _ActiveContent( GameObject pActiveContent )
	{
		if ( aShopItem.aShopCategory == 0 )
		{
			// Each panel is shown only if it is the chosen one; a null choice hides all four.
			vPanelCharacter.SetActive( pActiveContent == vPanelCharacter );
			vPanelGold.SetActive( pActiveContent == vPanelGold );
			vPanelDiamond.SetActive( pActiveContent == vPanelDiamond );
			vPanelPackage.SetActive( pActiveContent == vPanelPackage );
		}
	}

	/**
	 * @brief 아이템 하단버튼 컨트롤
	 */
	private void _SetBottomInfo( bool pImageGrayStatus )
	{
		if ( pImageGrayStatus == false ) // 구매 가능
		{
			vItemBottom.vPanelBottom.SetActive( true );
			vItemBottom.vIconNew.SetActive( false );

			vItemBottom.vTextPrice.text = StringBuilderUtil.get.GetNumberComma( aShopItem.aPrice );
			switch ( aShopItem.aJumpShopItemSpec.aPayType )
			{
				case GiftItem.GIFT_TYPE.GOLD:
					vItemBottom.vIconPrice.sprite = vItemBottom.vIconGold;
					break;
				case GiftItem.GIFT_TYPE.DIAMOND:
					vItemBottom.vIconPrice.sprite = vItemBottom.vIconDiamond;
					break;
				// A cash price shows the store's localized string with no icon, and the text is
				// widened to the full price panel width to fit it.
				case GiftItem.GIFT_TYPE.Cash:
					vItemBottom.vIconPrice.gameObject.SetActive(false);
					vItemBottom.vTextPrice.text = GameManager.main.vBribevelPlus.GetPrice(aShopItem.aStoreProductKey);
					vItemBottom.vTextPrice.alignment = TextAnchor.MiddleCenter;
					RectTransform i_panel_rect = vItemBottom.vPanelPrice.GetComponent<RectTransform>();
					RectTransform i_text_rect = vItemBottom.vTextPrice.gameObject.GetComponent<RectTransform>();
					i_text_rect.sizeDelta = new Vector2(i_panel_rect.sizeDelta.x, i_text_rect.sizeDelta.y);
					break;
			}

			// Zero or negative prices override every pay type with the free label, the free colour
			// and no icon.
			if (aShopItem.aPrice <= 0)
			{
				vItemBottom.vIconPrice.gameObject.SetActive(false);
				vItemBottom.vTextPrice.alignment = TextAnchor.MiddleCenter;
				vItemBottom.vTextPrice.color = vFreeLabelColor;
				vItemBottom.vTextPrice.text = LocalizingTable.get.GetLocalizingText("Purchase_Price_Free");
			}
		} 
		else
		{
			// Items that cannot be bought hide the whole bottom panel, including the price.
			vItemBottom.vPanelBottom.SetActive( false );	// 닫힘 Image
		}
	}

	/**
	 * @brief 구매 가능 여부 확인
	 */
	private void _CheckGrayStatus( )
	{
		if ( aActivePanel != null )
		{
			if ( vItemSpecial.vPanelLimitCount.activeSelf == true )
			{
				vItemSpecial.SetLimitCount( aShopItem.aCurrentBuyCount, aShopItem.aMaxBuyCount );
			}
            vItemSpecial.SetLimitCount(aShopItem.aCurrentBuyCount, aShopItem.aMaxBuyCount);

            ShopItemContent i_content = aActivePanel.GetComponent<ShopItemContent>();
            // The bottom panel is rebuilt only when the gray state flips, not every frame.
            if (i_content.vImageGray.activeSelf != aImageGrayStatus)
            {
                aImageGrayStatus = i_content.vImageGray.activeSelf;
                _SetBottomInfo(aImageGrayStatus);
            }
		}
	}

	/**
	 * @brief 스페셜 패키지의 유효여부 확인
	 * */
	private void _UpdateExpireTime( )
	{
		if ( aShopItem.aTimeLimit <= 0 ) // 유효시간 X
		    return;

		// Once server time reaches the expiry, the shop reloads its item list. This keeps being
		// called every frame until the list is rebuilt.
		if ( GameManager.main.vUserData.aServerUTCTime >= aShopItem.aExpireDate )
		{
			aLobbyMenuShop.RefreshShopInfo( );		// ShopItem 정보 갱신 
		}
		else
		{
			vItemSpecial.vTextRemainTime.text = StringBuilderUtil.get.GetRemainTimeString( aShopItem.aExpireDate );
		}
	}
	#endregion

	
}

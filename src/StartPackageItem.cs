/*
 * Shows one start package card from a StartPackageInfo and passes purchase clicks to its
 * StartPackageNewPopup. Init fills the banner, gold amount, store price and discount text, then
 * calls Refresh. Refresh switches between the buyable look and the completed look from aIsEnable
 * and can be called again when that changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StartPackageItem : MonoBehaviour
{		
	/// <summary>
	/// 이미지, 가격, 할인률 문자을 표시하기 위해 사용되는 정보.
	/// </summary>
	public StartPackageNewPopup.StartPackageInfo aStartPackageInfo { get; private set; }

	public Image vBanner;
	public Text vTextAmount;
	public Text vTextPrice;
	public Text vTextDiscount;
	public Button vPurchaseBtn;
	public GameObject vDiscount;
	public GameObject vComplete;

	private StartPackageNewPopup mPopup;
	/// <summary>
	/// aIsEnable as seen at the previous Init or Refresh, used to tell a fresh completion from one
	/// that was already shown.
	/// </summary>
	private bool mPrevEnable;

	public void Init(StartPackageNewPopup pPopup, StartPackageNewPopup.StartPackageInfo pStartPackageInfo)
	{
		aStartPackageInfo = pStartPackageInfo;
		mPopup = pPopup;

		GameShopData.ShopItem item = aStartPackageInfo.aShopItem;

		vBanner.sprite = Spawner.sGetShopIcon(item.aJumpShopItemSpec.aItemIconCode);
		
		vTextAmount.text = JumpRandomBoxView.@get.GetInfo(item.aShopItemIndex, item.aCurrentBuyCount).aRewardGoldString;
		vTextPrice.text = GameManager.main.vBribevelPlus.GetPrice(item.aStoreProductKey);
		vTextDiscount.text = item.aDisplayDisCount.Replace("\\n","\n");

		mPrevEnable = aStartPackageInfo.aIsEnable;

		Refresh();
	}

	public void Refresh()
	{
		// If the package was already disabled last time and still is, the completion animator is
		// switched off, so the animation plays only on the change from enabled to disabled.
		if (!mPrevEnable && mPrevEnable == aStartPackageInfo.aIsEnable)
		{
			vComplete.GetComponentInChildren<Animator> ().enabled = false;
		}
		mPrevEnable = aStartPackageInfo.aIsEnable;

		vDiscount.SetActive(aStartPackageInfo.aIsEnable);
		vComplete.SetActive(!aStartPackageInfo.aIsEnable);
		vPurchaseBtn.enabled = aStartPackageInfo.aIsEnable;
		
		if (!aStartPackageInfo.aIsEnable)
		{
			// A completed package gets gray shadow colors on its price text and child texts.
			Shadow[] pShadows = vTextPrice.GetComponentsInChildren<Shadow>();
			foreach(Shadow pShaow in pShadows)
			{
				pShaow.effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_OUTLINE_GRAY);
			}
		}
	}

	public void OnClickPurchase()
	{
		mPopup.OnClickPurchase(this);
	}
}

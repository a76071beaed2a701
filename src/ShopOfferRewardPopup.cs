/*
 * Shows the gold and diamond amounts granted by a shop offer and, when closed, resumes the lobby
 * popup flow. Init stores the starting balances, writes the amounts and picks an icon size tier
 * for each currency. It also hides a panel whose amount is zero or less, then plays the open sound
 * after a short delay. OnClickDestroy unpauses the alarm manager, queues the daily challenge flow
 * alarm and animates the top bar from the stored starting balances. Only then does the base close
 * run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ShopOfferRewardPopup : PopUpManagerObject
{
	public GameObject vDiaAmount;
	public GameObject vGoldAmount;
	public Image vIconGoldReward;
	public Image vIconDiaReward;
	public Text vTextGoldAmount;
	public Text vTextDiaAmount;

	public AudioClip vOpenSound;


	/************************************************
	property	
	************************************************/
	public TopUserInfo aTopUserInfo { get; private set; }
	public LobbyMenuShop aLobbyMenuShop { get; private set; }


	public int aGoldStartCount { get; private set; }
	public int aDiaStartCount { get; private set; }



	/************************************************
	MonoBehavior function	
	************************************************/
	void Awake()
	{
		if (vDiaAmount == null)
			Logger.LogError("vDiaAmount is empty - " + this);

		if (vGoldAmount == null)
			Logger.LogError("vGoldAmount is empty - " + this);

		if (vIconGoldReward == null)
			Logger.LogError("vIconGoldReward is empty - " + this);

		if (vIconDiaReward == null)
			Logger.LogError("vIconDiaReward is empty - " + this);

		if (vTextGoldAmount == null)
			Logger.LogError("vTextGoldAmount is empty - " + this);

		if (vTextDiaAmount == null)
			Logger.LogError("vTextDiaAmount is empty - " + this);

		if (vOpenSound == null)
			Logger.LogError("vOpenSound is empty - " + this);



		// Both lookups search the scene once at Awake and are null if no such object exists then.
		aTopUserInfo = FindObjectOfType<TopUserInfo>();
		aLobbyMenuShop = FindObjectOfType<LobbyMenuShop>();
	}

	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{

	}
	

	/************************************************
	class public function	
	************************************************/
	public override void OnClickDestroy()
	{
		GameManager.main.vGameAlarm.ExecutePause(false);
		GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_DAILY_CHALLENGE));

		// The starting balances stored by Init are passed here, so Init must run before the popup
		// is closed.
		TopUserInfo.UpdateNumberAnim(aGoldStartCount, aDiaStartCount, 0.2f);

		base.OnClickDestroy();
	}

	public void Init(int pGoldStartCount, int pDiaStartCount, int pGoldAmount, int pDiaAmount)
	{
		aGoldStartCount = pGoldStartCount;
		aDiaStartCount = pDiaStartCount;

		//UI바인딩
		vTextGoldAmount.text = StringBuilderUtil.get.GetNumberComma(pGoldAmount);
		vTextDiaAmount.text = StringBuilderUtil.get.GetNumberComma(pDiaAmount);

		vIconGoldReward.sprite = GetAmountGoldIcon(pGoldAmount);
		vIconDiaReward.sprite = GetAmountDiaIcon(pDiaAmount);

		// Inside this branch the amount is never positive, so the panel is always hidden; positive
		// amounts keep the panel's current state.
		if (pGoldAmount <= 0)
		{
			vGoldAmount.SetActive(pGoldAmount > 0);
		}

		if (pDiaAmount <= 0)
		{
			vDiaAmount.SetActive(pDiaAmount > 0);
		}

		StartCoroutine(PlayOpenSound());
	}

	public IEnumerator PlayOpenSound()
	{
		yield return new WaitForSeconds(0.25f);

		SoundManager.main.PlayFx(vOpenSound);
	}


	IEnumerator _StartReward(int pStartCount, int pAmount, int pType)
	{
		yield return new WaitForSeconds(1.0f);

		int lIconCount = Mathf.Min(30, pAmount);
		RewardEffect.ShowRewardffect(pStartCount, lIconCount, pType, null);

		StartCoroutine(_CompleteReward());
	}

	IEnumerator _CompleteReward()
	{
		yield return new WaitForSeconds(1.4f);
	}


	/************************************************
	class private function	
	************************************************/
	private Sprite GetAmountGoldIcon(int pAmount)
	{
		// Picks one of six icon tiers using upper bounds of 2,000, 60,000, 100,000, 500,000 and
		// 2,000,000. For example, 60,000 maps to tier 1 and gives item_shop_gold_01, and anything
		// above 2,000,000 uses tier 5.
		int iconIndex = 0;

		if (pAmount <= 2000)
		{
			iconIndex = 0;
		}
		else if (pAmount <= 60000)
		{
			iconIndex = 1;
		}
		else if (pAmount <= 100000)
		{
			iconIndex = 2;
		}
		else if (pAmount <= 500000)
		{
			iconIndex = 3;
		}
		else if (pAmount <= 2000000)
		{
			iconIndex = 4;
		}
		else
		{
			iconIndex = 5;
		}

		return Spawner.sGetShopIcon(string.Format("item_shop_gold_{0:D2}", iconIndex));
	}

	private Sprite GetAmountDiaIcon(int pAmount)
	{
		// Same six tiers as gold, with bounds of 100, 1,000, 10,000, 100,000 and 1,000,000. Zero
		// or negative amounts fall into tier 0.
		int iconIndex = 0;

		if (pAmount <= 100)
		{
			iconIndex = 0;
		}
		else if (pAmount <= 1000)
		{
			iconIndex = 1;
		}
		else if (pAmount <= 10000)
		{
			iconIndex = 2;
		}
		else if (pAmount <= 100000)
		{
			iconIndex = 3;
		}
		else if (pAmount <= 1000000)
		{
			iconIndex = 4;
		}
		else
		{
			iconIndex = 5;
		}

		return Spawner.sGetShopIcon(string.Format("item_shop_diamond_{0:D2}", iconIndex));
	}
}

/*
 * Sets up and runs one accessory gacha button. SetGachaButton must run before any click, since it
 * loads the spec by index and styles the text, icon, button sprites and optional minimum-grade
 * tooltip by cost type. OnClickGacha checks the gold or diamond balance; on a shortfall it leads
 * to a special offer, otherwise it opens a cost confirmation that calls OnGacha. OnGacha sends the
 * request, updates user data and hands the result to BoxRewardOpenMgr, whose result callback moves
 * to the crafting tab and applies quests. The tutorial methods show a free price and run the same
 * request without balance checks, analytics, evaluation or quests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AccGachaButton : MonoBehaviour
{
    public Text vTextCount;
    public Text vTextCost;
    public Image vImageCost;

    public GameObject vTooltipObj;
    public Text vTooltipText;
    public ButtonMain vButtonMain; // 버튼의 스프라이트를 교체하기위해

    public Image vTooltipImg;
    public Sprite vSpecialSprite;

    /// <summary>
    /// Null until SetGachaButton finds a spec; the click handlers read it without a check.
    /// </summary>
    private JumpAccGachaSpec mGachaSpec;

    /// <summary>
    /// Indexed by the cost type's integer value; it has two entries.
    /// </summary>
    private static Color32[] sCostOutlineColor = { new Color32(31, 80, 118, 255), new Color32(82, 31, 118, 255) };

    public void SetGachaButton(JumpAccGachaPage.SubButton pGachaButton, AccGachaPageList.SpriteResouceManager pSpriteResourceMgr)
    {
        mGachaSpec = CSVTableSingleton<JumpAccGachaSpecTable>.get.GetSpec(pGachaButton.aGachaIndex);

        // If no spec is found for the index, the button keeps its previous look.
        if (mGachaSpec != null)
        {
            int pCostType = mGachaSpec != null ? (int)mGachaSpec.aCostType : -1;

            vTextCount.text = string.Format(LocalizingTable.get.GetLocalizingText("AccGachaCount"), mGachaSpec.aGachaCount);
            vTextCost.text = mGachaSpec.aCostValue.ToString("N0");

            Shadow[] _OutLines;
            // Outline derives from Shadow, so outlines are recoloured here too.
            _OutLines = vTextCount.GetComponents<Shadow>();

            for (int i = 0; i < _OutLines.Length; i++)
            {
                _OutLines[i].effectColor = sCostOutlineColor[pCostType];
            }

            _OutLines = vTextCost.GetComponents<Shadow>(); //재세팅

            for (int i = 0; i < _OutLines.Length; i++)
            {
                _OutLines[i].effectColor = sCostOutlineColor[pCostType];
            }

            vImageCost.sprite = pSpriteResourceMgr.GetCostSprite(pCostType);
            vImageCost.SetNativeSize();

            // The normal and displayed sprites share the unpressed image; press and hover share
            // the pressed one.
            vButtonMain.vTargetButtonImg.sprite = vButtonMain.vNormalImg = pSpriteResourceMgr.GetButtonSprite(pCostType, false);
            vButtonMain.vPressImg = vButtonMain.vHoverImg = pSpriteResourceMgr.GetButtonSprite(pCostType, true);

            // The tooltip appears only when the page asks for it, the spec has a minimum grade
            // above 0 and the tooltip text exists; otherwise it is hidden.
            if(pGachaButton.aTooltip 
                && mGachaSpec.aMinGrade > 0 
                && vTooltipText != null)
            {
                vTooltipText.text = string.Format(LocalizingTable.get.GetLocalizingText("AccGachaMinGrade"),
                                                  LocalizingTable.get.GetLocalizingText(JumpAccSpec.GetGradeLocalizingKey((JumpAccSpec.Grade)mGachaSpec.aMinGrade)));
                vTooltipObj.SetActive(true);

                // Gacha index 4 gets the special sprite, light text and enabled outline and
                // shadow; the shadow is enabled only when an outline is present.
                if ( pGachaButton.aGachaIndex == 4 )
                {
                    if(vSpecialSprite != null)
                    {
                        vTooltipImg.sprite = vSpecialSprite;
                    }

                    vTooltipText.color = new Color32(255, 248, 241, 255);

                    var _outLine = vTooltipText.GetComponent<Outline>();

                    if ( _outLine != null)
                    {
                        _outLine.enabled = true;

                        var _shadow = vTooltipText.GetComponent<Shadow>();

                        if (_shadow != null)
                        {
                            _shadow.enabled = true;
                        }

                    }
                }
            }
            else
            {
                vTooltipObj.SetActive(false);
            }
        }
    }

	/// <summary>
	/// A gold cost keeps the NORMAL style and a diamond cost uses EXPENSIVE. Diamonds are checked
	/// against aTotalCash. Any other cost type skips the balance check and keeps NORMAL.
	/// </summary>
	public void OnClickGacha()
	{
		CostPopup.COST_BUTTON_STYLE _Style = CostPopup.COST_BUTTON_STYLE.NORMAL;

		if (mGachaSpec.aCostType == GiftItem.GIFT_TYPE.GOLD)
		{
			if (GameManager.main.vUserData.aGold < mGachaSpec.aCostValue)
			{
				CommonPopup.MessageBox(LocalizingTable.get.GetLocalizingText("Gold_NotEnough"), null, UIPopupState.OK, UIPopupImageList.NONE, null, 
					(UIPopupState state) =>
					{
						// The special offer opens after the message box closes, with a 0.2 s delay
						// in _DelaySpecialOffer.
						StartCoroutine(_DelaySpecialOffer(GameShopData.E_SPECIAL_OFFER_TYPE.Gold));
					});
                return;
			}
		    _Style = CostPopup.COST_BUTTON_STYLE.NORMAL;
        }
		else if (mGachaSpec.aCostType == GiftItem.GIFT_TYPE.DIAMOND)
		{
			if (GameManager.main.vUserData.aTotalCash < mGachaSpec.aCostValue)
			{
				CommonPopup.MessageBox(LocalizingTable.get.GetLocalizingText("Diamond_NotEnough"), null, UIPopupState.OK, UIPopupImageList.NONE, null,
					(UIPopupState state) =>
					{
						StartCoroutine(_DelaySpecialOffer(GameShopData.E_SPECIAL_OFFER_TYPE.Diamond));
					});
				return;
			}
			_Style = CostPopup.COST_BUTTON_STYLE.EXPENSIVE;
		}

		// Any cost type other than gold gets the diamond title.
		string _TitleString = mGachaSpec.aCostType == GiftItem.GIFT_TYPE.GOLD ? LocalizingTable.get.GetLocalizingText("AccGacha_Title_Gold") : LocalizingTable.get.GetLocalizingText("AccGacha_Title_Diamond");
		
		string lCostMessage = string.Format(LocalizingTable.get.GetLocalizingText("AccGacha_Popup_Message"), mGachaSpec.aGachaCount);
		
		CostPopup.CostMessageBox(_TitleString, lCostMessage,
            mGachaSpec.aCostType, mGachaSpec.aCostValue, OnGacha, _Style);
	}

	IEnumerator _DelaySpecialOffer ( GameShopData.E_SPECIAL_OFFER_TYPE pType )
	{
		yield return new WaitForSeconds(0.2f);
		PVPLobbyMgr.sMain.OnClickSpecialOffer(pType);
	}

	void OnGacha()
	{
        // Analytics are logged only after a successful response.
        GameManager.main.vHttpNetwork.Request_AccGacha(mGachaSpec.aIndex, (int pError, object pInfo) =>
        {
            if (pError == 0)
            {
                GameManager.main.vAnalytics.LogUseGacha(mGachaSpec.aIndex);
                GameManager.main.vUserData.OnRecvAccGacha((Dictionary<string, object>)pInfo);
				var _QuestInfo = ((Dictionary<string, object>)pInfo)["updateQuests"] as List<object>; //카드뽑은 이후에 퀘스트 갱신한다.
                int lBoxClass = 4; // 골드가챠

                if (mGachaSpec.aCostType == GiftItem.GIFT_TYPE.DIAMOND)
                {
                    lBoxClass = 5; // 유료 가챠
                }

                // Without a manager in the scene there is no box effect and the quest list is
                // never applied, but the top user info is still refreshed.
                BoxRewardOpenMgr lMgr = FindObjectOfType<BoxRewardOpenMgr>();

                if (lMgr != null)
                {
                    lMgr.aOnResultDelegate = () =>
                    {
                        FindObjectOfType<LobbyMenuAccGachaCraft>().OnSelectTab(1); // 조합으로 이동
						// Quests update, and for gacha index 4 or above an evaluation popup may
						// open, only when IsClearTutorial and GetTutorialClearInfo(10000) are both
						// true.
						if( GameManager.main.vUserData.IsClearTutorial() && GameManager.main.vUserData.GetTutorialClearInfo(10000) )
						{
							if ( mGachaSpec.aIndex >= 4 && GameManager.main.vUserData.CheckNeedEvaluate())
							{
								FindObjectOfType<LobbyMenuAccGachaCraft>().OnEvalPopup();
							}
							GameManager.main.vUserData.UpdateQuest(_QuestInfo);
						}
                    };

                    lMgr.StartBoxEffect(lBoxClass, 0, 0, (Dictionary<string, object>)pInfo);
                }

                TopUserInfo.UpdateUserInfo();
            }
        });
    }

	/// <summary>
	/// true shows the free label. false restores the cost text, but only once a spec has been
	/// loaded.
	/// </summary>
	public void SettingTutorialMode ( bool pActive )
	{
		if ( pActive == true )
		{
			vTextCost.text = LocalizingTable.get.GetLocalizingText("ShopPurchasePanel_Free");
		}
		else
		{
			if (mGachaSpec != null)
			{
				vTextCost.text = mGachaSpec.aCostValue.ToString("N0");
			}
		}
	}

    public void OnClickTutorialGacha()
    {
        string _TitleString = LocalizingTable.get.GetLocalizingText("AccGacha_Title_Diamond");
		string lCostMessage = string.Format(LocalizingTable.get.GetLocalizingText("AccGacha_Popup_Message"), mGachaSpec.aGachaCount);
		// The confirmation shows a cost of 0. The active tutorial object is then made the last
		// sibling so it draws above the confirmation popup.
		CostPopup.CostMessageBox(_TitleString, lCostMessage, mGachaSpec.aCostType, 0, OnTutorialGacha, CostPopup.COST_BUTTON_STYLE.EXPENSIVE);
		GameManager.main.vTutorialMgr.aActiveTutorial.transform.SetAsLastSibling();
    }

    void OnTutorialGacha()
    {
        // Same request and box effect as OnGacha, without analytics, quest updates or the
        // evaluation popup.
        GameManager.main.vHttpNetwork.Request_AccGacha(mGachaSpec.aIndex, (int pError, object pInfo) =>
        {
            if (pError == 0)
            {
                GameManager.main.vUserData.OnRecvAccGacha((Dictionary<string, object>)pInfo);

                int lBoxClass = 4; // 골드가챠

                if (mGachaSpec.aCostType == GiftItem.GIFT_TYPE.DIAMOND)
                {
                    lBoxClass = 5; // 유료 가챠
                }

                BoxRewardOpenMgr lMgr = FindObjectOfType<BoxRewardOpenMgr>();

                if (lMgr != null)
                {
                    lMgr.aOnResultDelegate = () =>
                    {
                        FindObjectOfType<LobbyMenuAccGachaCraft>().OnSelectTab(1); // 조합으로 이동
                    };
                    lMgr.StartBoxEffect(lBoxClass, 0, 0, (Dictionary<string, object>)pInfo);
                }

                TopUserInfo.UpdateUserInfo();
            }
        });
    }
}

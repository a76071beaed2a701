/*
 * Shows an accessory list filtered by a character dropdown, a parts dropdown and the grade, effect
 * and condition filters, next to a section that shows the chosen character. Equip clicks, take-off
 * responses and list update requests from the lazily created scroll view come back to this panel.
 * Whenever the code sets a dropdown value itself, it first detaches the shared dropdown handler
 * and reattaches it afterwards, so it can run a single UpdateScrollView rather than one per
 * assignment. The static refresh flag decides whether enabling the panel rebuilds the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 장비탭 하단 상점에서 '장비장착' 버튼을 클릭시 나오는 패널
public class AccCraftContentPanel : MonoBehaviour
{
	/// <summary>
	/// Holds the character area's scene references and decides which one of the locked, upgrade or
	/// accessory views is visible for the current dropdown index.
	/// </summary>
	[System.Serializable]
	public class AccCharacterSection
	{
		public GameObject vAllCharacter;
		public GameObject vSelectCharNotice;
		public GameObject vCharacter;
		public Transform vCharacterPos;
		public LocalizingText vCharName;
		public GameObject vLock;
		public Button vActionButton;
		public LocalizingText vActionText;
		public GameObject vUpgradeNotice;
		public MenuCharacterAccessoryPanel vCharAccPanel;
		public GameObject vLeftArrow;
		public GameObject vRightArrow;

		// 필드

		public int aSelectedCharNumber
		{
			get;
			private set;
		}

		/// <summary>
		/// The spawned lobby model, kept so it can be destroyed when a different character is
		/// chosen.
		/// </summary>
		private GameObject mCharacterObj;

		// 메서드

		public void UpdateSection(int pDropdownCharValue, int pDropdownCharsCnt, int pDropdownPartsValue)
		{
			// The previous number is kept so the model is respawned only when the character
			// actually changes; dropdown index 0 is the all-characters view with no model.
			int lPrevCharNumber = aSelectedCharNumber;
			int lNewCharNumber = JumpAccSpecTable.ConvertToCharNumber(pDropdownCharValue);
			aSelectedCharNumber = lNewCharNumber;

			// With 5 options, index 0 hides the left arrow and index 4 hides the right arrow.
			vLeftArrow.SetActive(pDropdownCharValue > 0);
			vRightArrow.SetActive(pDropdownCharValue < pDropdownCharsCnt - 1);

			bool isAllCharacter = pDropdownCharValue == 0;
			vAllCharacter.SetActive(isAllCharacter);
            vSelectCharNotice.SetActive(false);
            vCharacter.SetActive(!isAllCharacter);

			JumpCharacter lJumpCharacter = null;
			if(!isAllCharacter)
			{
				bool isLock = false;
				// Owned characters come from user data. Any other character gets a fresh instance
				// from the spec table, used only for its model and name, and is marked locked.
				if(GameManager.main.vUserData.aPlayerCharacterDict.ContainsKey(lNewCharNumber))
				{
					lJumpCharacter = GameManager.main.vUserData.aPlayerCharacterDict[lNewCharNumber].vJumpCharacter;
				}
				else
				{
					lJumpCharacter = JumpCharacter.NewIntance(JumpCharacterSpecTable.@get.FindSpec(lNewCharNumber));
					isLock = true;
				}

				// The new model's whole hierarchy is moved to layer 9.
				if(lNewCharNumber != lPrevCharNumber)
				{
                    Destroy(mCharacterObj);
					mCharacterObj = Spawner.sSpawnObject(lJumpCharacter.aLobbyPrefabAssetKey, vCharacterPos);
					ObjectUtil.ChangeLayersRecursively(mCharacterObj.transform, 9);
				}

                vCharName.aKey = lJumpCharacter.aLabelKey;
                vCharName.UpdateText();

				vLock.SetActive(isLock);

				vUpgradeNotice.SetActive(false);
				// Locked shows a buy button, owned with aAllFactor below 10 shows the upgrade
				// notice and button, and otherwise the accessory panel is shown. OnClickEquip uses
				// the same threshold of 10.
				if(isLock == true)
				{
					vCharAccPanel.gameObject.SetActive(false);
					vActionButton.gameObject.SetActive(true);
					vActionText.aKey = "Buy_Character";
					vActionText.UpdateText();
				}
				else if(lJumpCharacter.aAllFactor < 10)
				{
					vUpgradeNotice.SetActive(true);
					vCharAccPanel.gameObject.SetActive(false);
					vActionButton.gameObject.SetActive(true);
					vActionText.aKey = "Upgrade_Character";
					vActionText.UpdateText();
				}
				else
				{
					vCharAccPanel.SetAccessory(lJumpCharacter);
                    // Parts index 0 means no part filter, so any part highlighted in the accessory
                    // panel is cleared.
                    if(pDropdownPartsValue == 0)
					{
						vCharAccPanel.CancleSelected();
					}
					
					vCharAccPanel.gameObject.SetActive(true);
					vActionButton.gameObject.SetActive(false);
				}
			}
        }

        //장비장착이 안되어있는 상황에서 '장착' 버튼 클릭한 경우
        public void ShowSelectCharacterNotice()
        {
            // Turning it off first makes the object go through a disable and enable cycle even
            // when it is already showing.
            vSelectCharNotice.SetActive(false);
            vSelectCharNotice.SetActive(true);
        }
    }

    // Public 변수

    public AccCharacterSection vCharSection;

    public Dropdown vDropDownCharacter;
	public Dropdown vDropDownParts;
	public Transform vScrollViewParent;
    public GameObject vGachaBtnAttentionIcon;

    // 프로퍼티

    public static bool aRefreshAccList  // 옵션 조건이 바뀌는 경우 true로 설정
    {
        // Static, so every instance shares it. UpdateScrollView clears it, and OnEnable rebuilds
        // the list only while it is true.
        get; set;
    }

    /// <summary>
    /// Grade.Num, an effect of 0 and ConditionType.Num are the default filter values that
    /// UpdateDropdowns and OnEnable assign and OnEnable compares against.
    /// </summary>
    public JumpAccSpec.Grade aFilterGrade
    {
        get; set;
    }

	public int aFilterEffect
	{
		get; set;
	}

	public JumpAccOptionCondition.ConditionType aFilterCondition
	{
		get; set;
	}

	// Private 변수

    private AccScrollViewPanel mScrollViewPanel;
    private GameObject mCharacterObj;

    private AccItemFilterPanel mFilterPanel;

	// 메서드

	void Awake()
	{
		// Dropdowns are filled and the filters reset before the handler is attached. Setting the
		// flag makes the first OnEnable build the list, which also creates the scroll view that
		// OnDisable relies on.
		UpdateDropdowns();

        ResumeDropdownListeners();

		// 장비창 처음 진입 시에는 무조건 데이터 갱신
		aRefreshAccList = true;
    }
    
    void OnEnable()
    {
		// Runs only after the list has been built once and when no refresh is pending. Any filter
		// that differs from its default is reset with the handler detached and a rebuild is
		// forced; otherwise the list only scrolls back to the top and the notice is hidden.
		if(mScrollViewPanel != null && !aRefreshAccList)
		{
			// 젬상점에서 다시 장비장착으로 돌아갈 때 보던 것으로 되돌아가지 않도록 초기화
			bool isUndefault = vDropDownCharacter.value != 0
				|| vDropDownParts.value != 0
				|| aFilterGrade != JumpAccSpec.Grade.Num
				|| aFilterEffect != 0
				|| aFilterCondition != JumpAccOptionCondition.ConditionType.Num;
			if(isUndefault)
            {
				StopDropdownLisnters();
				
				vDropDownCharacter.value = 0;
				vDropDownParts.value = 0;
                aFilterGrade = JumpAccSpec.Grade.Num;
                aFilterEffect = 0;
                aFilterCondition = JumpAccOptionCondition.ConditionType.Num;

				ResumeDropdownListeners();

				aRefreshAccList = true;
			}
			else
			{
				mScrollViewPanel.aVerticalNormalizedPosition = 1f;
                vCharSection.vSelectCharNotice.SetActive(false);
			}
		}

		if(aRefreshAccList)
		{
			// The attention icon is hidden each time enabling the panel rebuilds the list.
			vGachaBtnAttentionIcon.SetActive(false);
			UpdateScrollView();
		}
    }

    void OnDisable()
    {
        mScrollViewPanel.OnCloseAccItemSelect();
    }

	public void UpdateScrollView()
    {
		// The flag is cleared first, and CheckInitialized creates the scroll view on the first
		// call.
		aRefreshAccList = false;

        CheckInitialized();

        AccScrollViewPanel.AccFilter lFilter = new AccScrollViewPanel.AccFilter();
		lFilter.aCharNumber = JumpAccSpecTable.ConvertToCharNumber(vDropDownCharacter.value);
		// Parts index 0 becomes Parts.None and any other index is cast straight to the enum.
		// ConvertToDropdownPartsValue maps in the opposite direction, with Necklace as 1 and rings
		// as 2.
		lFilter.aParts = vDropDownParts.value == 0 ? JumpAccSpec.Parts.None : (JumpAccSpec.Parts)vDropDownParts.value;
        lFilter.aGrade = aFilterGrade;
		lFilter.aEffectTypeExpand = aFilterEffect;
		lFilter.aConditionType = aFilterCondition;
		// The equipped map goes into the filter along with aOtherAccMaskOn set to true.
		lFilter.aEquippedSerialDic = GameManager.main.vUserData.aAccDicEquipped;
		lFilter.aOtherAccMaskOn = true;
        mScrollViewPanel.InitList(lFilter);
		mScrollViewPanel.aVerticalNormalizedPosition = 1f;

		// The character section is refreshed after the list, using the same dropdown values.
		vCharSection.UpdateSection(vDropDownCharacter.value, vDropDownCharacter.options.Count, vDropDownParts.value);

		AccItemFilterPanel.UpdateDropdownColor(vDropDownCharacter);
		AccItemFilterPanel.UpdateDropdownColor(vDropDownParts);
	}

    // ========================================================================== //

	public void OnClickFilter()
	{
        if (mFilterPanel == null)
        {
            // The filter panel is created once from its prefab and reused. The back reference lets
            // it call OnFilterChanged.
            mFilterPanel = ObjectUtil.InstantiateComponentObject<AccItemFilterPanel>("Prefabs0/Accessory/AccFilter");
            mFilterPanel.vCraftContentPanel = this;
        }

		mFilterPanel.Show();
	}

    public void OnClickArrow(int pDir)
    {
		// The handler is detached so the two value assignments refresh only once. Out-of-range
		// moves change nothing, for example pDir -1 at index 0.
		StopDropdownLisnters();

        if (pDir == -1 && vDropDownCharacter.value > 0)
        {
            vDropDownCharacter.value -= 1;
            vDropDownParts.value = 0;
            UpdateScrollView();
        }
        else if (pDir == 1 && vDropDownCharacter.value < vDropDownCharacter.options.Count - 1)
        {
            vDropDownCharacter.value += 1;
            vDropDownParts.value = 0;
            UpdateScrollView();
        }

		ResumeDropdownListeners();
    }

    public void OnClickAccParts(CharAccButton pCharAccBtn)
    {
		// Clicking the part that is already selected clears it. Otherwise the part is selected and
		// its equipped item is focused, or with serial 0 (empty slot) the item selection is
		// closed.
		if(vCharSection.vCharAccPanel.aSelectedParts == pCharAccBtn.vParts)
		{
			vDropDownParts.value = 0;
			// Setting the parts value here happens with the handler attached, so it rebuilds the
			// list itself.
			vCharSection.vCharAccPanel.CancleSelected();
		}
		else
		{
			vDropDownParts.value = ConvertToDropdownPartsValue(pCharAccBtn.vParts);
			vCharSection.vCharAccPanel.ShowSelected(pCharAccBtn.vParts);

			FocusAccItem(pCharAccBtn.aUserAcc != null ? pCharAccBtn.aUserAcc.aAccSN : 0, pCharAccBtn.vParts);
		}
	}

	public void OnClickCharAction()
	{
		// A character number of 0 ignores the click. An owned character goes to upgrade and any
		// other goes to the shop.
		int lTargetCharNumber = JumpAccSpecTable.ConvertToCharNumber(vDropDownCharacter.value);
		if(lTargetCharNumber == 0)
			return;

        if (GameManager.main.vUserData.aPlayerCharacterDict.ContainsKey(lTargetCharNumber))
		{
			GotoCharacterUpgrade(lTargetCharNumber, true);
		}
		else
		{
			GotoShop(lTargetCharNumber, true);
		}
	}

    // ========================================================================== //

	// 상점에서 필터를 변경했을 때
	public void OnFilterChanged(int pDropdownCharacter, int pDropdownParts, JumpAccSpec.Grade pGrade, int pEffect, JumpAccOptionCondition.ConditionType pCondition)
	{
		// All five filter values from the filter panel are applied and then one rebuild runs.
		StopDropdownLisnters();

		vDropDownCharacter.value = pDropdownCharacter;
		vDropDownParts.value = pDropdownParts;
        aFilterGrade = pGrade;
		aFilterEffect = pEffect;
		aFilterCondition = pCondition;
		
		UpdateScrollView();

		ResumeDropdownListeners();
    }

	public void GotoShop(int pCharNumber, bool pImmediately)
    {
        // When pImmediately is false, a confirmation popup appears whose OK button is relabelled
        // Buy_Character, and only OK opens the purchase popup.
        if (pImmediately == false)
        {
			CommonPopup lPopup = CommonPopup.MessageBox(LocalizingTable.@get.GetLocalizingText("Acc_Equip_LockCharacter"),
				null, UIPopupState.OK, UIPopupImageList.NONE, null,
				state => {
					if(state == UIPopupState.OK)
					{
						StartCoroutine(OpenPurchaseCharPopup(pCharNumber));
					}
				});
            lPopup.SetChangeLabelButton(UIPopupState.OK, null, "Buy_Character");

			PopUpManagerObject lPopupObj = lPopup.GetComponent<PopUpManagerObject>();
			lPopupObj.vActiveCloseBtn = true;
            lPopupObj.UpdatePopupImgSize();
        }
        else
        {
			StartCoroutine(OpenPurchaseCharPopup(pCharNumber));
		}
    }

    IEnumerator OpenPurchaseCharPopup(int pCharNumber)
	{
		// Waits one frame before creating the purchase popup. Init receives a callback that
		// refreshes the top user info.
		yield return null;

        PurchaseCharPopup lPurchasePopup = PurchaseCharPopup.Create();
        lPurchasePopup.Init(pCharNumber, () => TopUserInfo.UpdateUserInfo());
    }

    public void GotoCharacterUpgrade(int pCharNumber, bool pImmediately)
    {
		// The lambda ignores its argument and uses the captured pCharNumber.
		System.Action<int> lGotoCharUpgradeFunc = (who) => {
			PVPLobbyMgr.sMain.ShowLobbyCharacter(pCharNumber, JumpAccSpec.Parts.None);
		};

		if (pImmediately == false)
		{
			CommonPopup lPopup = CommonPopup.MessageBox(LocalizingTable.@get.GetLocalizingText("Acc_Equip_LowUpgrade"),
				null, UIPopupState.OK, UIPopupImageList.NONE, null,
				state => {
					if(state == UIPopupState.OK)
					{
						lGotoCharUpgradeFunc(pCharNumber);
					}
				});
            lPopup.SetChangeLabelButton(UIPopupState.OK, null, "Upgrade_Character");

			PopUpManagerObject lPopupObj = lPopup.GetComponent<PopUpManagerObject>();
			lPopupObj.vActiveCloseBtn = true;
			lPopupObj.UpdatePopupImgSize();
        }
        else
        {
			lGotoCharUpgradeFunc(pCharNumber);
		}
    }

    // ========================================================================== //

	void CheckInitialized()
    {
        // Runs once and wires the scroll view's equip, take-off and update-list delegates back
        // into this panel. It then places the view at y -6 with a height of 543.
        if (mScrollViewPanel != null)
            return;

		mScrollViewPanel = AccScrollViewPanel.CreateObject(vScrollViewParent);
        mScrollViewPanel.aClickEquipDelegate = OnClickEquip;
		mScrollViewPanel.aTakeOffResponseDelegate = OnTakeOffResponse;
        mScrollViewPanel.aUpdateListDelegate = UpdateScrollView;
        mScrollViewPanel.aTakeOffUsingCharName = true;

		Vector3 lPosition = mScrollViewPanel.transform.localPosition;
		lPosition.y = -6f;
		mScrollViewPanel.transform.localPosition = lPosition;
		mScrollViewPanel.SetScrollViewSize(new Vector2(0f, 543f));
    }

	void UpdateDropdowns()
	{
		// Both dropdowns are refilled with localized names and set to index 0.
		AccItemFilterPanel.UpdateDropdown(vDropDownCharacter, AccItemFilterPanel.GetLocalizingAllCharacterNames(), 0);
		AccItemFilterPanel.UpdateDropdown(vDropDownParts, AccItemFilterPanel.GetLocalizingAllParts(), 0);

        aFilterGrade = JumpAccSpec.Grade.Num;
        aFilterEffect = 0;
        aFilterCondition = JumpAccOptionCondition.ConditionType.Num;
	}

    /// <summary>
    /// Handler shared by both dropdowns; the new index is ignored because UpdateScrollView reads
    /// both dropdowns.
    /// </summary>
    void OnDropdownValueChanged(int i)
    {
		UpdateScrollView();
    }

    // 장비 장착 버튼 누르면 불러지는 콜백
    void OnClickEquip(long pNewAccSN)
    {
        var lLogManager = GameManager.main.vAnalytics;

        // Logs the equip path, then works out the target character, slot and item to replace.
        // Rings go to the character selected in the section, and other items go to the item's own
        // character in the necklace slot.
        lLogManager.LogAccEquipPath("AccessaryTab");

        long lPrevEquippedAccSN = 0;
        int lTargetCharNumber = 0;
		JumpAccSpec.Parts lTargetParts = JumpAccSpec.Parts.None;

        GameUserData.GameUserAcc lUserAcc = GameManager.main.vUserData.GetAcc(pNewAccSN);

		if(lUserAcc.aSpec.aPart == JumpAccSpec.Parts.Ring)
		{
			// Character number 0 is the all-characters view, where a ring has no target, so the
			// select-character notice is shown.
			if(vCharSection.aSelectedCharNumber == 0)
			{
                vCharSection.ShowSelectCharacterNotice();
				return;
			}

			if(!GameManager.main.vUserData.aPlayerCharacterDict.ContainsKey(vCharSection.aSelectedCharNumber))
            {
                GotoShop(vCharSection.aSelectedCharNumber, false);
                return;
            }

			lTargetCharNumber = vCharSection.aSelectedCharNumber;
			JumpCharacter lTargetChar = GameManager.main.vUserData.aPlayerCharacterDict[lTargetCharNumber].vJumpCharacter;

			if (lTargetChar.aAllFactor < 10)
			{
				GotoCharacterUpgrade(lTargetCharNumber, false);
				return;
			}

			/////////////////////////////////

			if(vCharSection.vCharAccPanel.aSelectedParts != JumpAccSpec.Parts.None)
			{
				// A part selected in the accessory panel takes priority, and whatever that
				// character has in that slot is replaced.
				lTargetParts = vCharSection.vCharAccPanel.aSelectedParts;
				lPrevEquippedAccSN = lTargetChar.GetPartsAcc(lTargetParts);
			}
			else if(lTargetChar.aAccLeftRing == 0)
			{
				// With no part selected, the left ring slot is used if empty, then the right one.
				lTargetParts = JumpAccSpec.Parts.Ring;
			}
			else if(lTargetChar.aAccRightRing == 0)
			{
				lTargetParts = JumpAccSpec.Parts.Ring_Right;
			}
			else
			{
				// When both ring slots are full, the left ring is replaced.
				lTargetParts = JumpAccSpec.Parts.Ring;
				lPrevEquippedAccSN = lTargetChar.aAccLeftRing;
			}
		}
		else
		{
			lTargetCharNumber = lUserAcc.aSpec.aCharNumber;

			if(!GameManager.main.vUserData.aPlayerCharacterDict.ContainsKey(lTargetCharNumber))
			{
                GotoShop(lTargetCharNumber, false);
                return;
            }

			JumpCharacter lTargetChar = GameManager.main.vUserData.aPlayerCharacterDict[lTargetCharNumber].vJumpCharacter;

			if (lTargetChar.aAllFactor < 10)
			{
				GotoCharacterUpgrade(lTargetCharNumber, false);
				return;
			}

            lTargetParts = JumpAccSpec.Parts.Necklace;
            lPrevEquippedAccSN = lTargetChar.aAccNecklace;
        }

		// aAccDicEquipped maps an item serial to the number of the character wearing it. An item
		// already worn asks for confirmation with both characters' names, and only OK sends the
		// request.
		if(GameManager.main.vUserData.aAccDicEquipped.ContainsKey(pNewAccSN))
        {
            var lPlayerCharData = GameManager.main.vUserData.aPlayerCharacterDict;
			int lPrevCharNumber = GameManager.main.vUserData.aAccDicEquipped[pNewAccSN];
			string lMsg = string.Format(LocalizingTable.@get.GetLocalizingText("Acc_Change_Confirm"),
                LocalizingTable.@get.GetLocalizingText(lPlayerCharData[lPrevCharNumber].vJumpCharacter.aJumpCharacterSpec.aBaseCostumeSpec.aLabelKey),
                LocalizingTable.@get.GetLocalizingText(lPlayerCharData[lTargetCharNumber].vJumpCharacter.aJumpCharacterSpec.aBaseCostumeSpec.aLabelKey));

			CommonPopup.MessageBox(lMsg, null, UIPopupState.CANCEL, UIPopupImageList.NONE, null,
				state => {
					if(state == UIPopupState.OK)
					{
						RequestEquip(lTargetCharNumber, lPrevEquippedAccSN, pNewAccSN, lTargetParts);
					}
				});
        }
        else
        {
			RequestEquip(lTargetCharNumber, lPrevEquippedAccSN, pNewAccSN, lTargetParts);
		}
	}
	
	void RequestEquip(int pTargetCharNumber, long pPrevEquippedAccSN, long pNewAccSN, JumpAccSpec.Parts pTargetParts)
	{
		// In the completion callback, the dropdowns switch to the target character and part with
		// the handler detached, the list is rebuilt once, and only then is the part selected and
		// the new item focused.
		mScrollViewPanel.RequestEquip(pTargetCharNumber, pPrevEquippedAccSN, pNewAccSN, pTargetParts, delegate()
		{
			StopDropdownLisnters();

			vDropDownCharacter.value = ConvertToDropdownCharacterValue(pTargetCharNumber);
			vDropDownParts.value = ConvertToDropdownPartsValue(pTargetParts);

			UpdateScrollView();

			ResumeDropdownListeners();

			vCharSection.vCharAccPanel.ShowSelected(pTargetParts);
			FocusAccItem(pNewAccSN, pTargetParts);
		});
	}

	void OnTakeOffResponse(int pCharNumber, JumpAccSpec.Parts pParts)
	{
		// In the all-characters view, the dropdowns jump to the character and part that were taken
		// off. Otherwise only the character section is refreshed.
		if(vDropDownCharacter.value == 0)
		{
			StopDropdownLisnters();

			vDropDownCharacter.value = ConvertToDropdownCharacterValue(pCharNumber);
			vDropDownParts.value = ConvertToDropdownPartsValue(pParts);

            UpdateScrollView();

            ResumeDropdownListeners();
		}
		else
		{
			vCharSection.UpdateSection(vDropDownCharacter.value, vDropDownCharacter.options.Count, vDropDownParts.value);
		}

		vCharSection.vCharAccPanel.ShowSelected(pParts);
		mScrollViewPanel.OnCloseAccItemSelect();
	}

	int ConvertToDropdownPartsValue(JumpAccSpec.Parts pParts)
	{
		// Both ring sides map to index 2, and any other part maps to 0, which means no part
		// filter.
		switch(pParts)
		{
		case JumpAccSpec.Parts.Necklace:
			return 1;
		case JumpAccSpec.Parts.Ring:
		case JumpAccSpec.Parts.Ring_Right:
			return 2;
		default:
			return 0;
		}
	}

	int ConvertToDropdownCharacterValue(int pCharNumber)
	{
		// Integer division, for example 3005 gives 3.
		return pCharNumber / 1000;
	}

	void FocusAccItem(long pAccSN, JumpAccSpec.Parts pParts)
	{
		// Serial 0 means the slot is empty, so the item selection is closed rather than forced.
		if(pAccSN == 0)
		{
			mScrollViewPanel.OnCloseAccItemSelect();
		}
		else
		{
			StartCoroutine(mScrollViewPanel.ForceSelectAccItem(pAccSN));
		}
	}

	void ResumeDropdownListeners()
	{
        // AddListener does not skip duplicates, so each call must be paired with
        // StopDropdownLisnters or the handler would run more than once per change.
        vDropDownCharacter.onValueChanged.AddListener(OnDropdownValueChanged);
		vDropDownParts.onValueChanged.AddListener(OnDropdownValueChanged);
	}

	void StopDropdownLisnters()
	{
        vDropDownCharacter.onValueChanged.RemoveListener(OnDropdownValueChanged);
		vDropDownParts.onValueChanged.RemoveListener(OnDropdownValueChanged);
	}

	Dictionary<long, int> GetExceptAccSerials()
	{
		// Returns null in the all-characters view. Otherwise it returns a copy of the equipped map
		// without the items worn by the selected character.
		if(vDropDownCharacter.value == 0)
		{
			return null;
		}
		else
		{
			int lCharNumber = JumpAccSpecTable.ConvertToCharNumber(vDropDownCharacter.value);

			Dictionary<long, int> lDic = new Dictionary<long, int>();

			foreach(var lKeyPair in GameManager.main.vUserData.aAccDicEquipped)
			{
				if(lKeyPair.Value != lCharNumber)
				{
					lDic[lKeyPair.Key] = lKeyPair.Value;
				}
			}

			return lDic;
		}
	}
}

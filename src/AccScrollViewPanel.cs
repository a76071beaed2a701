/*
 * Shows the player's accessories as a recycled scrolling grid. Owned accessories, filtered and
 * sorted, come first, followed by catalogue specs the player does not own. InitList must run
 * first: it fills mAccSpecList and mUserAccIndexDic, which map each list index to a spec and, for
 * owned entries, a serial. Clicking an item opens a lazily created select menu and may auto-scroll
 * it into view. Equip is left to aClickEquipDelegate, take-off is sent to the server here, and
 * crafting or dismantling goes through a popup that rebuilds the list through aUpdateListDelegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class AccScrollViewPanel : ScrollViewRecycleList, IBeginDragHandler
{
	/// <summary>
	/// Filter criteria. A zero or Num value means that criterion is not applied. The serial
	/// dictionaries map accessory serials to character numbers.
	/// </summary>
	public class AccFilter
	{
		public int aCharNumber;

		public JumpAccSpec.Parts aParts;

		public int aEffectTypeExpand;

		public JumpAccSpec.Grade aGrade = JumpAccSpec.Grade.Num;

		public JumpAccSpec.Grade aMinGrade = JumpAccSpec.Grade.Num;

		public JumpAccOptionCondition.ConditionType aConditionType = JumpAccOptionCondition.ConditionType.Num;

		public Dictionary<long, int> aEquippedSerialDic;

		public Dictionary<long, int> aExceptSerialDic;

		public bool aOtherAccMaskOn;
	}

	public GameObject vResourceAccSelect;

	public GameObject vNoticeEmpty;

	private RectTransform mRectTransform;

	private Coroutine mScrollUpCoroutine;

	private AccFilter mFilter;

	private AccItemSelect mAccItemSelectMenu;

	private AccItem mSelectedAccItem;

	public float vAccItemScale = 0.7f;

	/// <summary>
	/// Count of owned, filter-passing accessories per spec id. InitAllAccSpecList uses it to skip
	/// specs the player already has.
	/// </summary>
	private Dictionary<int, int> mUserHaveAccIdDic = new Dictionary<int, int>();

	private List<JumpAccSpec> mAccSpecList = new List<JumpAccSpec>();

	/// <summary>
	/// Maps a list index to an owned accessory serial. Indices with no entry are unowned catalogue
	/// specs.
	/// </summary>
	private Dictionary<int, long> mUserAccIndexDic = new Dictionary<int, long>();

	public Action<long> aClickEquipDelegate
	{
		get;
		set;
	}

	public Action<int, JumpAccSpec.Parts> aTakeOffResponseDelegate
	{
		get;
		set;
	}

	public Action aUpdateListDelegate
	{
		get;
		set;
	}

	public bool aTakeOffUsingCharName
	{
		get;
		set;
	}

	public static AccScrollViewPanel CreateObject(Transform pParent)
	{
		GameObject prefab = AssetManager.get.Load<GameObject>(AssetManager.get.CreateAssetKey("Prefabs0", "Accessory/AccScrollView"));
		AccScrollViewPanel result = ObjectUtil.AddChildMaintainLocalTran(pParent, prefab).GetComponent<AccScrollViewPanel>();
		return result;
	}

	/// <summary>
	/// InitUserAccList must run before InitAllAccSpecList. It fills mUserHaveAccIdDic, which the
	/// second pass uses to skip owned specs, and it puts owned entries at indices 0..n-1 so their
	/// index keys match mAccSpecList positions.
	/// </summary>
	public void InitList(AccFilter pFilter)
	{
		Clear();
		mFilter = pFilter;
		InitUserAccList();
		InitAllAccSpecList();
		aOnCreateListItemDelegate = AllocateAccItem;
		aOnDestroyListItemDelegate = DeallocateAccItem;
		aOnItemLoadedDelegate = OnAccItemLoaded;
		InitRecycleListItems(mAccSpecList.Count);
		vNoticeEmpty.SetActive(mAccSpecList.Count == 0);
	}

	/// <summary>
	/// A zero component in pSizeDelta keeps the current width or height. For example, (0, 600)
	/// changes only the height.
	/// </summary>
	public void SetScrollViewSize(Vector2 pSizeDelta)
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		Vector2 sizeDelta = rectTransform.sizeDelta;
		if (pSizeDelta.x != 0f)
		{
			sizeDelta.x = pSizeDelta.x;
		}
		if (pSizeDelta.y != 0f)
		{
			sizeDelta.y = pSizeDelta.y;
		}
		rectTransform.sizeDelta = sizeDelta;
	}

	/// <summary>
	/// Waits a frame before focusing and another after it before looking up the focused item.
	/// Nothing is clicked if the serial is not owned or the item is not found.
	/// </summary>
	public IEnumerator ForceSelectAccItem(long pAccSN)
	{
		yield return null;
		int lIndex = ForcusAccItem(pAccSN);
		yield return null;
		if (lIndex != -1)
		{
			ScrollViewRecycleListItem lRecycleListItem = FindRecycleListItem(lIndex);
			if (lRecycleListItem != null)
			{
				OnClickAccItem(lRecycleListItem.GetComponent<AccItem>());
			}
		}
	}

	/// <summary>
	/// Searches the owned-index map for the serial. It returns -1 when the serial is absent, which
	/// is always the case for unowned spec entries.
	/// </summary>
	public int ForcusAccItem(long pAccSN)
	{
		foreach (KeyValuePair<int, long> item in mUserAccIndexDic)
		{
			if (item.Value == pAccSN)
			{
				int key = item.Key;
				FocusListItem(key);
				return key;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the first list index whose spec has aCraftPoint 50 and is not owned. Failing that,
	/// it returns the index of a fixed accessory id chosen from the player character's number, and
	/// flags the tutorial manager. If neither is found, it returns the last index.
	/// </summary>
	public int FocusTutorialCraftItem()
	{
		int index = 0;
		foreach (JumpAccSpec accSpec in mAccSpecList)
		{
			if (accSpec.aCraftPoint == 50 && !mUserHaveAccIdDic.ContainsKey(accSpec.aId))
			{
				return index;
			}
			index++;
		}
		JumpCharacter aPlayerCharacter = GameManager.main.vUserData.aPlayerCharacter;
		int targetAccId = 0;
		switch (aPlayerCharacter.aCharNumber)
		{
		case 1001:
			targetAccId = 1001004;
			break;
		case 2001:
			targetAccId = 1002004;
			break;
		case 3001:
			targetAccId = 1003004;
			break;
		case 4001:
			targetAccId = 1004004;
			break;
		case 5001:
			targetAccId = 1005004;
			break;
		case 6001:
			targetAccId = 1006004;
			break;
		default:
			targetAccId = 1001004;
			break;
		}
		index = 0;
		foreach (JumpAccSpec accSpec in mAccSpecList)
		{
			if (accSpec.aId == targetAccId)
			{
				GameManager.main.vTutorialMgr.vIsCraftAddPos = true;
				return index;
			}
			index++;
		}
		return mAccSpecList.Count - 1;
	}

	/// <summary>
	/// A close request is ignored while the auto-scroll coroutine runs.
	/// </summary>
	public override void OnCloseAccItemSelect()
	{
		if (mAccItemSelectMenu != null && mAccItemSelectMenu.gameObject.activeSelf && mScrollUpCoroutine == null)
		{
			mAccItemSelectMenu.OnClickClose();
		}
	}

	public void TutorialFindFirstItem(int pIdx)
	{
		ScrollViewRecycleListItem recycleListItem = FindRecycleListItem(pIdx);
		if (recycleListItem != null)
		{
			OnClickAccItem(recycleListItem.GetComponent<AccItem>());
		}
	}

	private void Clear()
	{
		ClearRecycleList();
		mAccSpecList.Clear();
		mUserAccIndexDic.Clear();
		mUserHaveAccIdDic.Clear();
		OnCloseAccItemSelect();
		vNoticeEmpty.SetActive(false);
	}

	/// <summary>
	/// Clicking the item that is already selected toggles the menu closed. Any running auto-scroll
	/// is stopped first so a new one can replace it.
	/// </summary>
	private void OnClickAccItem(AccItem pAccItem)
	{
		// Creates the menu and caches mRectTransform, which the scroll math below reads.
		CheckInitializedAccItemSelect();
		if (mScrollUpCoroutine != null)
		{
			StopCoroutine(mScrollUpCoroutine);
			mScrollUpCoroutine = null;
		}
		if (pAccItem == mAccItemSelectMenu.aLastSelectedAccItem)
		{
			mSelectedAccItem = null;
			OnCloseAccItemSelect();
		}
		else
		{
			mSelectedAccItem = pAccItem;
			// Index modulo 4 below 2 selects the first two positions of each group of four. For
			// example, index 9 gives 1, so true is passed.
			int pAccLine = mSelectedAccItem.aRecycleListIndex % 4;
			mAccItemSelectMenu.SetAccItem(mSelectedAccItem, pAccLine < 2);
			mAccItemSelectMenu.gameObject.SetActive(true);
			// y is the item's position in this panel's local space, so negative means below the
			// panel's pivot.
			float y = base.transform.InverseTransformPoint(pAccItem.transform.position).y;
			if (y < 0f)
			{
				// The item must end at least cellHeight × 1.1 (unowned) or × 1.55 (owned) above
				// the bottom edge. With height 1000, cell 200, owned: limit 0.69, and an item at y
				// = -300 sits at (500 + 300) / 1000 = 0.8 from the top, so content scrolls up by
				// 0.11 × 1000 = 110.
				float num = ((mSelectedAccItem.aAccSN == 0L) ? 1.1f : 1.55f);
				float num2 = 1f - vCellSize.y * num / mRectTransform.sizeDelta.y;
				float num3 = mRectTransform.sizeDelta.y / 2f - y;
				float num4 = num3 / mRectTransform.sizeDelta.y;
				float num5 = num4 - num2;
				if (num5 > 0f)
				{
					mScrollUpCoroutine = StartCoroutine(AutoAdjustSelectScroll(mRectTransform.sizeDelta.y * (0f - num5)));
				}
			}
			else
			{
				// The item's centre must sit at least padding.top plus half a cell below the top
				// edge. With height 1000, padding 20, cell 200: limit 0.12, and an item at y = 450
				// sits at 0.05, so content moves down by 70.
				float num6 = vPadding.top + vCellSize.y * 0.5f;
				float num7 = num6 / mRectTransform.sizeDelta.y;
				float num8 = mRectTransform.sizeDelta.y / 2f - y;
				float num9 = num8 / mRectTransform.sizeDelta.y;
				float num10 = num7 - num9;
				if (num10 > 0f)
				{
					mScrollUpCoroutine = StartCoroutine(AutoAdjustSelectScroll(mRectTransform.sizeDelta.y * num10));
				}
			}
			// Serial 0 marks an unowned spec entry, which gets only the craft button. For owned
			// items, the "new" marker is cleared on first click.
			if (mSelectedAccItem.aAccSN == 0L)
			{
				mAccItemSelectMenu.SetButtons(true, OnClickCraft, false, string.Empty, null);
			}
			else
			{
				if (pAccItem.vNewImg.activeSelf)
				{
					GameManager.main.vUserData.RemovePlayerPrefNewAcc(pAccItem.aAccSN);
					pAccItem.ShowNewImg(false);
				}
				SetAccItemSelectMenuButtonAction(pAccItem);
			}
		}
	}

	/// <summary>
	/// The parameter is reused as a speed of 5 per second, so the lerp takes about 0.2 seconds. The
	/// extra frame before clearing mScrollUpCoroutine keeps close requests suppressed for one more
	/// frame.
	/// </summary>
	private IEnumerator AutoAdjustSelectScroll(float pDeltaY)
	{
		Vector2 anchoredPosition = vContent.anchoredPosition;
		float lStartY = anchoredPosition.y;
		float lEndY = vContent.anchoredPosition.y - pDeltaY;
		pDeltaY = 5f;
		float lFactor = 0f;
		while (true)
		{
			yield return null;
			lFactor += Time.deltaTime * pDeltaY;
			lFactor = Mathf.Clamp01(lFactor);
			float y = Mathf.Lerp(lStartY, lEndY, lFactor);
			Vector2 lAnchoredPos = vContent.anchoredPosition;
			lAnchoredPos.y = y;
			vContent.anchoredPosition = lAnchoredPos;
			if (lFactor == 1f)
			{
				break;
			}
		}
		yield return null;
		mScrollUpCoroutine = null;
	}

	/// <summary>
	/// Picks the action button. Unequipped items get Equip. Otherwise Take Off is shown, labelled
	/// with the wearer's name when there is no character filter. When the wearer differs from the
	/// filtered character, the button is Change, which goes through the equip path.
	/// </summary>
	private void SetAccItemSelectMenuButtonAction(AccItem pAccItem)
	{
		if (!pAccItem.aIsEquiped)
		{
			mAccItemSelectMenu.SetButtons(true, OnClickCraft, true, GetAccItemSelectMenuActionText("Accessory_Equip"), delegate
			{
				OnClickEquip();
			});
		}
		else if (!aTakeOffUsingCharName)
		{
			mAccItemSelectMenu.SetButtons(true, OnClickCraft, true, GetAccItemSelectMenuActionText("Accessory_TakeOff"), delegate
			{
				OnClickTakeOff();
			});
		}
		else
		{
			int charNumberEquipped = GameManager.main.vUserData.GetCharNumberEquipped(pAccItem.aAccSN);
			if (mFilter.aCharNumber == 0)
			{
				mAccItemSelectMenu.SetButtons(true, OnClickCraft, true, GetAccItemSelectMenuActionText("Accessory_TakeOff", charNumberEquipped), delegate
				{
					OnClickTakeOff();
				});
			}
			else if (mFilter.aCharNumber == charNumberEquipped)
			{
				mAccItemSelectMenu.SetButtons(true, OnClickCraft, true, GetAccItemSelectMenuActionText("Accessory_TakeOff"), delegate
				{
					OnClickTakeOff();
				});
			}
			else
			{
				mAccItemSelectMenu.SetButtons(true, OnClickCraft, true, GetAccItemSelectMenuActionText("Acc_Change", charNumberEquipped), delegate
				{
					OnClickEquip();
				});
			}
		}
	}

	/// <summary>
	/// A character number of 0 gives the plain localized label. Any other value appends the
	/// character's costume label on a second line, as "Label\n(Name)".
	/// </summary>
	private string GetAccItemSelectMenuActionText(string pPrefixKey, int pEquippedCharNumber = 0)
	{
		if (pEquippedCharNumber == 0)
		{
			return LocalizingTable.get.GetLocalizingText(pPrefixKey);
		}
		return string.Format("{0}\n({1})", LocalizingTable.get.GetLocalizingText(pPrefixKey), LocalizingTable.get.GetLocalizingText(GameManager.main.vUserData.aPlayerCharacterDict[pEquippedCharNumber].vJumpCharacter.aJumpCharacterSpec.aBaseCostumeSpec.aLabelKey));
	}

	/// <summary>
	/// Does nothing unless the selected accessory is equipped on some character. Sending serial "0"
	/// for the part clears it.
	/// </summary>
	private void OnClickTakeOff()
	{
		if (!(mSelectedAccItem == null))
		{
			int pCharNumber = GameManager.main.vUserData.GetCharNumberEquipped(mSelectedAccItem.aAccSN);
			if (pCharNumber != 0)
			{
				JumpAccSpec.Parts lParts = GameManager.main.vUserData.aPlayerCharacterDict[pCharNumber].vJumpCharacter.GetEquippedParts(mSelectedAccItem.aAccSN);
				// The item and serial are captured before the request because the pooled item may
				// show another accessory when the response arrives. That is why the serial is
				// compared again before refreshing it.
				AccItem lAccItem = mSelectedAccItem;
				long lAccSN = mSelectedAccItem.aAccSN;
				GameManager.main.vHttpNetwork.Request_CharAccessory(pCharNumber, "0", (int)lParts, delegate(int pError, object pInfo)
				{
					if (pError == 0)
					{
						GameManager.main.vUserData.OnRecvCharacterAcc((Dictionary<string, object>)pInfo);
						SoundManager.main.PlayUi(new AssetInfo("ACCESSORY_REMOVE", "Sounds0"));
						GameManager.main.vUserData.RemoveAccEquipped(lAccSN);
						if (lAccItem != null && lAccItem.aAccSN == lAccSN)
						{
							lAccItem.SetUserAcc(GameManager.main.vUserData.GetAcc(lAccSN));
						}
						if (aTakeOffResponseDelegate != null)
						{
							aTakeOffResponseDelegate(pCharNumber, lParts);
						}
					}
				});
			}
		}
	}

	private void OnClickEquip()
	{
		if (!(mSelectedAccItem == null) && aClickEquipDelegate != null)
		{
			aClickEquipDelegate(mSelectedAccItem.aAccSN);
		}
	}

	/// <summary>
	/// A zero previous or new serial skips the matching local bookkeeping. Local data is changed
	/// only after an error code of 0.
	/// </summary>
	public void RequestEquip(int pCharNumber, long pPrevAccSN, long pNewAccSN, JumpAccSpec.Parts pParts, Action pOnSuccessDelegate)
	{
		GameManager.main.vHttpNetwork.Request_CharAccessory(pCharNumber, pNewAccSN.ToString(), (int)pParts, delegate(int pError, object pInfo)
		{
			if (pError == 0)
			{
				GameManager.main.vUserData.OnRecvCharacterAcc((Dictionary<string, object>)pInfo);
				if (pPrevAccSN != 0L)
				{
					GameManager.main.vUserData.RemoveAccEquipped(pPrevAccSN);
				}
				if (pNewAccSN != 0L)
				{
					SoundManager.main.PlayUi(new AssetInfo("ACCESSORY_EQUIP", "Sounds0"));
					GameManager.main.vUserData.UpdateAccEquipped(pNewAccSN, pCharNumber);
				}
				if (pOnSuccessDelegate != null)
				{
					pOnSuccessDelegate();
				}
			}
		});
	}

	public void OnClickCraft()
	{
		AccCraftDismantlePopup.Show(mSelectedAccItem.aAccSpec, mSelectedAccItem.aAccSN, GameManager.main.vUserData.GetCharNumberEquipped(mSelectedAccItem.aAccSN), OnAccCraft, OnAccDismantle, OnAccCraftDismantlePopupClosed);
	}

	private void OnAccCraft(long pAccSN)
	{
	}

	private void OnAccDismantle(long pAccSN)
	{
		GameManager.main.vUserData.RemoveAccEquipped(pAccSN);
	}

	/// <summary>
	/// Nothing is rebuilt without aUpdateListDelegate. A value of -1 rebuilds and resets the scroll
	/// to 1, any other non-zero serial rebuilds and focuses that accessory, and 0 rebuilds while
	/// keeping the previous scroll position.
	/// </summary>
	private void OnAccCraftDismantlePopupClosed(long pAccSN)
	{
		if (aUpdateListDelegate == null)
		{
			return;
		}
		if (pAccSN == -1)
		{
			aUpdateListDelegate();
			aVerticalNormalizedPosition = 1f;
		}
		else if (pAccSN != 0)
		{
			aUpdateListDelegate();
			ForcusAccItem(pAccSN);
		}
		else
		{
			float lastPosition = aVerticalNormalizedPosition;
			aUpdateListDelegate();
			aVerticalNormalizedPosition = lastPosition;
		}
	}

	private void InitUserAccList()
	{
		mUserAccIndexDic.Clear();
		mUserHaveAccIdDic.Clear();
		List<GameUserData.GameUserAcc> list = new List<GameUserData.GameUserAcc>();
		// Ring_Right in the filter is compared as Ring.
		JumpAccSpec.Parts pModifiedParts = ((mFilter.aParts == JumpAccSpec.Parts.Ring_Right) ? JumpAccSpec.Parts.Ring : mFilter.aParts);
		foreach (KeyValuePair<long, GameUserData.GameUserAcc> item in GameManager.main.vUserData.aAccDic)
		{
			if (!CheckSimpleFilter(item.Value.aSpec, pModifiedParts))
			{
				continue;
			}
			// Excluded serials are dropped before counting, so their spec ids can still appear as
			// unowned catalogue entries.
			if (mFilter.aExceptSerialDic != null && mFilter.aExceptSerialDic.ContainsKey(item.Value.aAccSN))
			{
				continue;
			}
			list.Add(item.Value);
			if (!mUserHaveAccIdDic.ContainsKey(item.Value.aSpec.aId))
			{
				mUserHaveAccIdDic[item.Value.aSpec.aId] = 0;
			}
			int accId = item.Value.aSpec.aId;
			Dictionary<int, int> countDic = mUserHaveAccIdDic;
			Dictionary<int, int> readDic = countDic;
			int key = accId;
			int readKey = key;
			countDic[key] = readDic[readKey] + 1;
		}
		// Index keys are assigned after sorting, so mUserAccIndexDic follows display order.
		list.Sort(SortUserAcc);
		for (int i = 0; i < list.Count; i++)
		{
			GameUserData.GameUserAcc gameUserAcc = list[i];
			mUserAccIndexDic[mAccSpecList.Count] = gameUserAcc.aAccSN;
			mAccSpecList.Add(gameUserAcc.aSpec);
		}
	}

	/// <summary>
	/// A spec with character number 0 passes any character filter. The part check is enabled by the
	/// raw filter part but compares against the mapped part.
	/// </summary>
	private bool CheckSimpleFilter(JumpAccSpec pAccSpec, JumpAccSpec.Parts pModifiedParts)
	{
		if (pAccSpec.aCharNumber != 0 && mFilter.aCharNumber != 0 && pAccSpec.aCharNumber != mFilter.aCharNumber)
		{
			return false;
		}
		if (mFilter.aEffectTypeExpand != 0 && pAccSpec.aEffectFilter != mFilter.aEffectTypeExpand)
		{
			return false;
		}
		if (mFilter.aParts != 0 && pAccSpec.aPart != pModifiedParts)
		{
			return false;
		}
		if (mFilter.aGrade != JumpAccSpec.Grade.Num && pAccSpec.aGrade != mFilter.aGrade)
		{
			return false;
		}
		if (mFilter.aConditionType != JumpAccOptionCondition.ConditionType.Num && pAccSpec.aCondition.aConditionFilter != mFilter.aConditionType)
		{
			return false;
		}
		return true;
	}

	private void InitAllAccSpecList()
	{
		List<JumpAccSpec> list = new List<JumpAccSpec>();
		JumpAccSpec.Parts pModifiedParts = ((mFilter.aParts == JumpAccSpec.Parts.Ring_Right) ? JumpAccSpec.Parts.Ring : mFilter.aParts);
		foreach (KeyValuePair<int, JumpAccSpec> item in CSVTableSingleton<JumpAccSpecTable>.get.aAccSpecDic)
		{
			if (!CheckSimpleFilter(item.Value, pModifiedParts))
			{
				continue;
			}
			if (mUserHaveAccIdDic.ContainsKey(item.Value.aId))
			{
				continue;
			}
			// The minimum grade applies only to unowned catalogue specs, never to owned
			// accessories.
			if (mFilter.aMinGrade != JumpAccSpec.Grade.Num && item.Value.aGrade < mFilter.aMinGrade)
			{
				continue;
			}
			list.Add(item.Value);
		}
		// Unowned specs are appended after all owned entries, so owned items always come first.
		list.Sort(SortAccSpec);
		for (int i = 0; i < list.Count; i++)
		{
			mAccSpecList.Add(list[i]);
		}
	}

	/// <summary>
	/// Sorts in descending rank. Equipped accessories come first, then those worn by the filtered
	/// character. Among those, the necklace (rank 2) comes before the left ring (1), then others
	/// (-1). Next come accessories marked new, and finally the spec order.
	/// </summary>
	private int SortUserAcc(GameUserData.GameUserAcc l, GameUserData.GameUserAcc r)
	{
		if (mFilter.aEquippedSerialDic != null)
		{
			int lRank = ((!mFilter.aEquippedSerialDic.ContainsKey(l.aAccSN)) ? (-1) : 1);
			int rRank = ((!mFilter.aEquippedSerialDic.ContainsKey(r.aAccSN)) ? (-1) : 1);
			if (lRank != rRank)
			{
				return rRank.CompareTo(lRank);
			}
			if (lRank == 1 && mFilter.aCharNumber != 0)
			{
				lRank = ((mFilter.aEquippedSerialDic[l.aAccSN] != mFilter.aCharNumber) ? (-1) : 1);
				rRank = ((mFilter.aEquippedSerialDic[r.aAccSN] != mFilter.aCharNumber) ? (-1) : 1);
				if (lRank != rRank)
				{
					return rRank.CompareTo(lRank);
				}
				if (lRank == 1)
				{
					JumpCharacter vJumpCharacter = GameManager.main.vUserData.aPlayerCharacterDict[mFilter.aCharNumber].vJumpCharacter;
					lRank = ((vJumpCharacter.aAccNecklace != l.aAccSN) ? ((vJumpCharacter.aAccLeftRing != l.aAccSN) ? (-1) : 1) : 2);
					rRank = ((vJumpCharacter.aAccNecklace != r.aAccSN) ? ((vJumpCharacter.aAccLeftRing != r.aAccSN) ? (-1) : 1) : 2);
					if (lRank != rRank)
					{
						return rRank.CompareTo(lRank);
					}
				}
			}
		}
		int lNew = ((!GameManager.main.vUserData.IsNewUserAcc(l.aAccSN)) ? (-1) : 1);
		int rNew = ((!GameManager.main.vUserData.IsNewUserAcc(r.aAccSN)) ? (-1) : 1);
		if (lNew != rNew)
		{
			return rNew.CompareTo(lNew);
		}
		return SortAccSpec(l.aSpec, r.aSpec);
	}

	/// <summary>
	/// Higher grade first. Equal grades are ordered by ascending id.
	/// </summary>
	private int SortAccSpec(JumpAccSpec l, JumpAccSpec r)
	{
		if (l.aGrade != r.aGrade)
		{
			return r.aGrade.CompareTo(l.aGrade);
		}
		return l.aId.CompareTo(r.aId);
	}

	private void CheckInitializedAccItemSelect()
	{
		if (!(mAccItemSelectMenu != null))
		{
			mAccItemSelectMenu = ObjectUtil.AddChildMaintainLocalTran(vViewPort, vResourceAccSelect).GetComponent<AccItemSelect>();
			mRectTransform = GetComponent<RectTransform>();
		}
	}

	/// <summary>
	/// Pooled items are scaled uniformly by vAccItemScale, and clicks are routed to this panel's
	/// game object.
	/// </summary>
	private ScrollViewRecycleListItem AllocateAccItem(Transform pParent)
	{
		AccItem accItem = AccItemPool.Allocate(pParent);
		accItem.transform.localScale = new Vector3(vAccItemScale, vAccItemScale, vAccItemScale);
		accItem.aClickReceiver = base.gameObject;
		return accItem;
	}

	private void DeallocateAccItem(ScrollViewRecycleListItem pItem)
	{
		AccItem accItem = pItem.GetComponent<AccItem>();
		AccItemPool.Deallocate(accItem);
	}

	/// <summary>
	/// Slot indices past the list end are hidden. Owned entries show the user's accessory and an
	/// equipped badge; the badge's second argument is true with no character filter or when the
	/// wearer matches. Unowned entries show the spec, masked if aOtherAccMaskOn.
	/// </summary>
	private void OnAccItemLoaded(ScrollViewRecycleListItem pItem)
	{
		if (pItem.aRecycleListIndex >= mAccSpecList.Count)
		{
			pItem.gameObject.SetActive(false);
			return;
		}
		pItem.gameObject.SetActive(true);
		AccItem accItem = pItem.GetComponent<AccItem>();
		int aRecycleListIndex = accItem.aRecycleListIndex;
		JumpAccSpec pAccSpec = mAccSpecList[aRecycleListIndex];
		if (mUserAccIndexDic.ContainsKey(aRecycleListIndex))
		{
			GameUserData.GameUserAcc acc = GameManager.main.vUserData.GetAcc(mUserAccIndexDic[aRecycleListIndex]);
			accItem.SetUserAcc(acc);
			if (mFilter.aEquippedSerialDic != null && mFilter.aEquippedSerialDic.ContainsKey(accItem.aAccSN))
			{
				accItem.ShowEquipped(true, mFilter.aCharNumber == 0 || mFilter.aEquippedSerialDic[accItem.aAccSN] == mFilter.aCharNumber);
			}
		}
		else
		{
			accItem.SetAccSpec(pAccSpec);
			accItem.ShowMask(mFilter.aOtherAccMaskOn);
		}
	}

	/// <summary>
	/// Runs ForceSelectAccItem to completion, then focuses index 0, clicks it and hands its
	/// position to the tutorial manager.
	/// </summary>
	public IEnumerator AutoEquipItemSelect(long pSrl)
	{
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(ForceSelectAccItem(pSrl));
		FocusListItem(0);
		yield return null;
		ScrollViewRecycleListItem lItem = FindRecycleListItem(0);
		if (lItem != null)
		{
			OnClickAccItem(lItem.GetComponent<AccItem>());
			GameManager.main.vTutorialMgr.SetTransform(lItem.transform.position);
		}
	}

	/// <summary>
	/// After one second, focuses the tutorial craft target and clicks it. Half a second later, it
	/// stores the item position for the tutorial manager.
	/// </summary>
	public IEnumerator AutoCraftItemSelect()
	{
		yield return new WaitForSeconds(1f);
		int lIdx = FocusTutorialCraftItem();
		FocusListItem(lIdx);
		yield return null;
		ScrollViewRecycleListItem lItem = FindRecycleListItem(lIdx);
		if (lItem != null)
		{
			OnClickAccItem(lItem.GetComponent<AccItem>());
			yield return new WaitForSeconds(0.5f);
			GameManager.main.vTutorialMgr.vTempPosition = lItem.transform.position;
		}
	}
}

/*
 * Popup that lists accessories for one part of one character, backed by an AccScrollViewPanel that
 * is created lazily on the first Show. Show builds a filter that marks the item currently in this
 * slot as equipped for this character and excludes every other equipped item. Equip, take-off and
 * list-update callbacks from the scroll view each invoke aOnRefreshDelegate and then call Show
 * again to redraw. Closing hides the object and calls aOnCloseDelegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AccInventoryPanel : PopUpManagerObject
{
	public LocalizingText vTitle;

	public GameObject vGachaBtnAttentionIcon;

	private int mCurrentCharNumber;
	private JumpAccSpec.Parts mCurrentParts;
	private long mCurrentEquippedAccSN;
	private AccScrollViewPanel mScrollViewPanel;

	public Action aOnCloseDelegate { get; set; }
	public Action aOnRefreshDelegate { get; set; }

	public void Show(JumpAccSpec.Parts pParts, int pCharNumber, GameUserData.GameUserAcc pUserAcc)
	{
		CheckInitialized();

		vTitle.aKey = JumpAccSpec.GetPartsLocalizingKey(pParts);
		vTitle.UpdateText();

		mCurrentParts = pParts;
		mCurrentCharNumber = pCharNumber;
		// 0L means nothing is equipped in this slot.
		mCurrentEquippedAccSN = pUserAcc != null ? pUserAcc.aAccSN : 0L;

		AccScrollViewPanel.AccFilter filter = new AccScrollViewPanel.AccFilter();
		filter.aParts = pParts;
		filter.aCharNumber = pCharNumber;
		// Maps the equipped serial to this character, so the list can mark it. When nothing is
		// equipped, the value is null.
		filter.aEquippedSerialDic = pUserAcc != null ? new Dictionary<long, int>() { { pUserAcc.aAccSN, pCharNumber } } : null;
		filter.aExceptSerialDic = GetExceptAccSerials(pUserAcc);
		filter.aOtherAccMaskOn = true;

		mScrollViewPanel.InitList(filter);
		vGachaBtnAttentionIcon.SetActive(false);
	}

	public override void OnClickDestroy()
	{
		gameObject.SetActive(false);

		if (aOnCloseDelegate != null)
			aOnCloseDelegate();
	}

	public void OnClickGotoGacha()
	{
		// Closing first also fires aOnCloseDelegate before the gacha tab opens.
		OnClickDestroy();
		PVPLobbyMgr.sMain.ShowLobbyAccessory(LobbyMenuAccGachaCraft.Tab.Gacha);
	}

	private Dictionary<long, int> GetExceptAccSerials(GameUserData.GameUserAcc pUserAcc)
	{
		// When the slot is empty, returns the user data's own equipped dictionary rather than a
		// copy.
		if (pUserAcc == null)
			return GameManager.main.vUserData.aAccDicEquipped;

		// Copies before Remove so the user's equipped dictionary is left unchanged while the
		// current item stays listed.
		Dictionary<long, int> dic = new Dictionary<long, int>(GameManager.main.vUserData.aAccDicEquipped);
		dic.Remove(pUserAcc.aAccSN);

		return dic;
	}

	// 장착해제.
	private void OnTakeOffResponse(int pCharNumber, JumpAccSpec.Parts pParts)
	{
		if (aOnRefreshDelegate != null)
			aOnRefreshDelegate();

		// After taking an item off, redraws with null so nothing shows as equipped and the stored
		// serial becomes 0.
		Show(mCurrentParts, mCurrentCharNumber, null);
	}

	
	private void OnClickEquip(long pNewEquippedAccSN)
	{
		GameManager.main.vAnalytics.LogAccEquipPath("CharacterTab");

		// After the equip request completes, Show runs with the new item, which also updates
		// mCurrentEquippedAccSN.
		mScrollViewPanel.RequestEquip(mCurrentCharNumber, mCurrentEquippedAccSN, pNewEquippedAccSN, mCurrentParts, () =>
		{
			if (aOnRefreshDelegate != null)
				aOnRefreshDelegate();

			Show(mCurrentParts, mCurrentCharNumber, GameManager.main.vUserData.GetAcc(pNewEquippedAccSN));
		});
	}

    private void CheckInitialized()
	{
		// The guard ensures the scroll view and its delegates are set up only once.
		if (mScrollViewPanel != null)
			return;

		mScrollViewPanel = AccScrollViewPanel.CreateObject(transform);
		mScrollViewPanel.aClickEquipDelegate = OnClickEquip;
		mScrollViewPanel.aTakeOffResponseDelegate = OnTakeOffResponse;
		mScrollViewPanel.aUpdateListDelegate = UpdateScrollView;
	}

	private void UpdateScrollView ()
    {
        if (aOnRefreshDelegate != null)
            aOnRefreshDelegate ();

        // Re-reads the currently equipped serial from user data so the list reflects the latest
        // state.
        Show (mCurrentParts, mCurrentCharNumber, GameManager.main.vUserData.GetAcc (mCurrentEquippedAccSN));
    }
} // end class AccInventoryPanel

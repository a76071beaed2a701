/*
 * Builds a reward popup that shows an amount with a gold or diamond image, on top of the common
 * popup's buttons and callbacks. ShowRewardPopup loads the normal or small prefab, instantiates it
 * and places it under the given parent. It then sets the image, amount text and buttons and hides
 * both bottom info panels. Callers can turn those panels back on with SetWatchVideoAgain or
 * SetRemainTime. The close button uses aNowPopupState to pick which button handler runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;





public class RewardPopup : CommonPopup
{
    public enum REWARD_SIZE
    {
        SMALL = 0,
        NORMAL
    }

    public Text vRewardValue;
    public GameObject vBottomInfoWatchMovie;
    public Text vBottomInfoText;
    public GameObject vBottomInfoRemainTime;
    public Text vRemainTime;

    public AudioClip vAudioEnableFX;

    private System.DateTime mRecvDate;

    public UIPopupState aNowPopupState;

    private onClickCallback okCallbackButton;
    private onClickCallback cancelCallbackButton;
    private onClickCallback thirdCallbackButton;

    public static RewardPopup ShowRewardPopup(int pRewardValue, REWARD_SIZE pSizeType = REWARD_SIZE.NORMAL, UIPopupState pState = UIPopupState.OK, UIPopupRewardImageList pImageSource = UIPopupRewardImageList.GOLD,
    Transform pParentUI = null, onClickCallback pOKCallback = null, onClickCallback pCancelCallback = null, onClickCallback pThirdCallback = null)
    {
		string lResourceName = string.Empty;
		if (pSizeType == REWARD_SIZE.NORMAL)
		{
			lResourceName = "Prefabs0/Popup/Popup_Reward";
		}
		else
		{
			lResourceName = "Prefabs0/Popup/Popup_Reward_Small";
		}

		GameObject lPopup = Resources.Load(lResourceName) as GameObject;
		// Each failure along the way is logged and returns null, so callers must check the result
		// before using it.
		if (lPopup == null)
		{
			Logger.LogError("common popup resource is null!");
			return null;
		}

        GameObject lMyPopupObject = Instantiate<GameObject>(lPopup);
        if (lMyPopupObject == null)
        {
            Logger.LogError("common popup Instantiate is null!");
            return null;
        }

        PopUpManagerObject lPopUpManagerObject = lMyPopupObject.GetComponent<PopUpManagerObject>();
        if (lPopUpManagerObject == null)
        {
            Logger.LogError("common popup PopUpManagerObject is null!");
            return null;
        }

        lPopUpManagerObject.SetTransform(lMyPopupObject, pParentUI);

        // The cancel callback is stored on the manager object here and passed again through
        // SetDelegateFunction below.
        if (pCancelCallback != null)
        {
            lPopUpManagerObject.vCancelAction = pCancelCallback;
        }

        RewardPopup lMyPopupManagerObject = lMyPopupObject.GetComponent<RewardPopup>();

        if (lMyPopupManagerObject == null)
        {
            Logger.LogError("common popup GetComponent is null!");
            return null;
        }

		lMyPopupManagerObject.SetChangeCenterImage(pImageSource, true);
		
		// The shared string helper formats the amount with a sign and thousands separators.
		lMyPopupManagerObject.vRewardValue.text = StringBuilderUtil.get.GetSignNumberComma(pRewardValue, true);

        lMyPopupManagerObject.SetButtonActive(pState);

		lMyPopupManagerObject.SetDelegateFunction(pOKCallback, pCancelCallback, pThirdCallback);

        lMyPopupManagerObject.vBottomInfoRemainTime.SetActive(false);

        lMyPopupManagerObject.vBottomInfoWatchMovie.SetActive(false);

        return lMyPopupManagerObject;
    }


    public void Awake()
    {
        // Awake runs during Instantiate in ShowRewardPopup, so the sound plays before the popup is
        // configured.
        if (vAudioEnableFX != null)
        {
            SoundManager.main.PlayFx(vAudioEnableFX);
        }
    }


    public void SetChangeCenterImage(UIPopupRewardImageList pType, bool pMakePixelPerfect)
    {
        Sprite lShopIcon = null;

        if (pType == UIPopupRewardImageList.GOLD)
        {
            lShopIcon = Spawner.sGetShopIcon("item_shop_gold_03");
        }
        else if (pType == UIPopupRewardImageList.DIAMOND)
        {
            lShopIcon = Spawner.sGetShopIcon("item_shop_diamond_03");
        }

        // Any image type other than GOLD or DIAMOND leaves the sprite null.
        vCenterImage.sprite = lShopIcon;

        if (pMakePixelPerfect == true)
        {
			vCenterImage.SetNativeSize();
		}

        vCenterImage.gameObject.SetActive(true);
    }


    public void SetWatchVideoAgain(int pRewardValue)
    {
        vBottomInfoWatchMovie.SetActive(true);
        vBottomInfoText.text = string.Format(LocalizingTable.get.GetLocalizingText("Popup_Reward_WatchAgain_Text"), pRewardValue);
    }


    public void SetCloseButtonState(UIPopupState pState)
    {
        aNowPopupState = pState;
    }

    public void OnClickCloseButton()
    {
        // Only OK, CANCEL and THIRD are handled; any other state makes the close button do
        // nothing.
        if (aNowPopupState == UIPopupState.OK)
        {
            OnClickedOk();
        }
        else if (aNowPopupState == UIPopupState.CANCEL ||
            aNowPopupState == UIPopupState.THIRD)
        {
            OnClickedCancel();
        }
    }


    public void SetRemainTime(System.DateTime pTargetTime)
    {
        // Calling this again starts another coroutine alongside any earlier one, and both read the
        // same mRecvDate.
        mRecvDate = pTargetTime;
        vBottomInfoRemainTime.SetActive(true);

        StartCoroutine(_PopupRemainTime());
    }


    /// <summary>
    /// Redraws the remaining time once a second with no exit. Unity stops the coroutine when the
    /// popup object is disabled or destroyed.
    /// </summary>
    IEnumerator _PopupRemainTime()
    {
        while (true)
        {
            vRemainTime.text = StringBuilderUtil.get.GetRemainTimeString(mRecvDate);

            yield return new WaitForSeconds(1.0f);
        }
    }
}

/*
 * Each time the popup is enabled it asks the server for the gift list and redraws the list, even
 * when the request fails, from whatever gifts the user data holds. Claiming a single gift and
 * claiming them all both end in _OnRecvGift, which applies the goods, drops the claimed gsns and
 * refreshes the top bar and the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Mailbox: the gift list is fetched on opening; a gift is received alone by its gsn or all at
/// once, and the received goods go straight into the user data.
/// </summary>
public class GiftPopup : PopUpManagerObject
{
	public Text vGiftListText;
	public GameObject vEmptyObj;

	public override void OnEnable()
	{
		base.OnEnable();

		GameManager.main.vHttpNetwork.Request_GiftList(delegate (int pError, object pResult) {
			if (pError == 0)
			{
				GameManager.main.vUserData.OnRecvGiftData(pResult);
				GameManager.main.vUserData.SaveOldGiftGSN();
			}
			UpdateGiftList();
		});
	}

	public void UpdateGiftList()
	{
		Dictionary<int, GameUserData.GiftData> lGifts = GameManager.main.vUserData.GetDictGiftData();
		StringBuilder lText = new StringBuilder();
		foreach (GameUserData.GiftData lGift in lGifts.Values)
		{
			// One line per gift: gsn 12 from nick with message hi, type 0 and count 100 gives "12
			// nick : hi (GOLD x100)". A type outside GIFT_TYPE prints as its number.
			lText.AppendLine(string.Format("{0} {1} : {2} ({3} x{4})", lGift.gsn, lGift.senderNickname, lGift.gift_msg, (GiftItem.GIFT_TYPE)lGift.type, lGift.count));
		}
		vGiftListText.text = lText.ToString();
		vEmptyObj.SetActive(lGifts.Count == 0);
	}

	public void OnClickGetGift(int pGSN)
	{
		GameManager.main.vHttpNetwork.Request_GetGift(pGSN, _OnRecvGift);
	}

	public void OnClickGetAllGift()
	{
		GameManager.main.vHttpNetwork.Request_GetAllGift(_OnRecvGift);
	}

	private void _OnRecvGift(int pError, object pResult)
	{
		if (pError != 0)
		{
			CommonPopup.MessageBox(string.Format("UNKNOWN ERROR : {0}", pError), null, UIPopupState.OK, UIPopupImageList.WARNING);
			return;
		}

		Dictionary<string, object> lResult = (Dictionary<string, object>)pResult;
		GameManager.main.vUserData.OnRecvAccGacha(lResult);

		List<int> lGsnList = new List<int>();
		// Each gsn goes through ToString and int.Parse, so numeric values and numeric strings both
		// give an int.
		foreach (object lGsn in (List<object>)lResult["gsn_list"])
		{
			lGsnList.Add(int.Parse(lGsn.ToString()));
		}
		GameManager.main.vUserData.OnRemoveUseGift(lGsnList);

		TopUserInfo.UpdateUserInfo();
		UpdateGiftList();
	}
}

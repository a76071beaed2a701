// The lobby's reward parts (jobs 12, 38-43): the free charge, mailbox and treasure box buttons, the more-games tile, and what
// the attendance, offer wall and treasure box popup prefabs hold besides their root (their items and buttons).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void LobbyRewards(PVPLobbyMgr pMgr)
	{
		LobbyManagerContents c = pMgr.vContents;
		c.vButtonFreeCharge = Button(pMgr.gameObject, "FreeChargeButton", pMgr.OnClickOfferwall);
		c.vButtonMailBox = Button(pMgr.gameObject, "MailBoxButton", pMgr.OnClickMailBox);
		c.vButtonTreasureBox = Button(pMgr.gameObject, "TreasureBoxButton", pMgr.OnClickTreasureBox);
		foreach (GameObject p in c.vMenuPanel)
			if (p.GetComponent<MoreGameMgr>() != null) p.GetComponent<MoreGameMgr>().vMoreGamePrefab = (GameObject)Resources.Load("Prefabs0/Lobby/MoreGameItem", typeof(GameObject));

		// The attendance popup's receive button calls its reward request.
		Engine.RegisterPrefab("Prefabs0/Popup/Popup_AttendanceExtend", g =>
		{
			AttendancePopupExtend p = g.GetComponent<AttendancePopupExtend>();
			p.vButtonReceive = Button(g, "vButtonReceive", p.OnClickRewardRecvButton).GetComponent<Button>();
		});
		// One item a OFFER_WALL_TYPE, in its order; each item is a button, the free box's also has its watch-an-ad button.
		Engine.RegisterPrefab("Prefabs0/Popup/Popup_OfferWall", g =>
		{
			OfferWallPopup lPopup = g.GetComponent<OfferWallPopup>();
			lPopup.listOffer = new System.Collections.Generic.List<OfferWallItem>();
			foreach (OfferWallItem.OFFER_WALL_TYPE t in System.Enum.GetValues(typeof(OfferWallItem.OFFER_WALL_TYPE)))
			{
				GameObject lItem = new GameObject("Offer_" + t);
				lItem.transform.SetParent(g.transform);
				OfferWallItem o = lItem.AddComponent<OfferWallItem>();
				lItem.AddComponent<Button>().onClick.AddListener(o.OnClickRequestReward);
				lPopup.listOffer.Add(o);
				if (t == OfferWallItem.OFFER_WALL_TYPE.FREE) o.vWatchAdBtn = Button(lItem, "Offer_FREE_WatchAd", o.OnClickWatchAd).GetComponent<Button>();
			}
		});
		// A box's detail: its start, open-at-once and watch-an-ad buttons.
		Engine.RegisterPrefab("Prefabs0/Popup/Popup_OpenTreasureBox", g =>
		{
			PopupOpenTreasureBox p = g.GetComponent<PopupOpenTreasureBox>();
			p.vOpenButton = Button(g, "BoxOpenButton", p.OnClickOpen);
			p.vSkipButton = Button(g, "BoxSkipButton", p.OnClickSkip);
			p.vWatchAdButton = Button(g, "BoxWatchAdButton", p.OnClickWatchAd);
		});
		// One button a box line; each state has its object (the opening one holds the timer) and its normal and pressed sprite.
		Engine.RegisterPrefab("Prefabs0/Popup/Popup_BoxReward", g =>
		{
			BoxRewardPopup lPopup = g.GetComponent<BoxRewardPopup>();
			lPopup.arrButtons = new BoxRewardButton[3];
			for (int i = 0; i < lPopup.arrButtons.Length; i++)
			{
				GameObject lButton = new GameObject("BoxLine" + i);
				lButton.transform.SetParent(g.transform);
				BoxRewardButton b = lPopup.arrButtons[i] = lButton.AddComponent<BoxRewardButton>();
				b.vBtnSpriteWait = new[] { new Sprite(), new Sprite() };
				b.vBtnSpriteOpening = new[] { new Sprite(), new Sprite() };
				b.vBtnSpriteComplete = new[] { new Sprite(), new Sprite() };
				b.vBtnSpriteLock = new[] { new Sprite(), new Sprite() };
				b.vWaitObj = Part(lButton, "Wait");
				b.vOpenObj = Part(lButton, "Opening");
				b.vTimer = Part<Text>(b.vOpenObj, "vTimer");
				b.vSkipCost = Part<Text>(b.vOpenObj, "vSkipCost");
				b.vCompleteObj = Part(lButton, "Complete");
				b.vLockObj = Part(lButton, "Lock");
			}
		});
	}
}

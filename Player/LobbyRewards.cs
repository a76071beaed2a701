// The lobby's reward parts (jobs 38-43): the free charge, mailbox and treasure box buttons, the more-games tile, and what
// the offer wall and treasure box popup prefabs hold besides their root (their item and button lists).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void LobbyRewards(PVPLobbyMgr pMgr)
	{
		LobbyManagerContents c = pMgr.vContents;
		c.vButtonFreeCharge = LobbyButton(pMgr, "FreeChargeButton", pMgr.OnClickOfferwall);
		c.vButtonMailBox = LobbyButton(pMgr, "MailBoxButton", pMgr.OnClickMailBox);
		c.vButtonTreasureBox = LobbyButton(pMgr, "TreasureBoxButton", pMgr.OnClickTreasureBox);
		foreach (GameObject p in c.vMenuPanel)
			if (p.GetComponent<MoreGameMgr>() != null) p.GetComponent<MoreGameMgr>().vMoreGamePrefab = (GameObject)Resources.Load("Prefabs0/Lobby/MoreGameItem", typeof(GameObject));
		// The box opening's rows of rewards stack in a vertical layout.
		BoxRewardOpenMgr lBox = pMgr.transform.parent.GetComponentsInChildren<BoxRewardOpenMgr>(true)[0];
		lBox.vLineRoot = LobbyPart<VerticalLayoutGroup>(lBox.gameObject, "LineRoot").gameObject;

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
				if (t != OfferWallItem.OFFER_WALL_TYPE.FREE) continue;
				GameObject lWatch = new GameObject("Offer_FREE_WatchAd");
				lWatch.transform.SetParent(lItem.transform);
				o.vWatchAdBtn = lWatch.AddComponent<Button>();
				o.vWatchAdBtn.onClick.AddListener(o.OnClickWatchAd);
			}
		});
		// One button a box line; each state has its normal and pressed sprite.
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
			}
		});
	}

	static GameObject LobbyButton(PVPLobbyMgr pMgr, string pName, UnityEngine.Events.UnityAction pAction)
	{
		GameObject g = new GameObject(pName);
		g.transform.SetParent(pMgr.transform);
		g.AddComponent<Button>().onClick.AddListener(pAction);
		return g;
	}
}

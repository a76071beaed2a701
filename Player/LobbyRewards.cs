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

		// One item a OFFER_WALL_TYPE, in its order; each item is a button.
		Engine.RegisterPrefab("Prefabs0/Popup/Popup_OfferWall", g =>
		{
			OfferWallPopup lPopup = g.GetComponent<OfferWallPopup>();
			lPopup.listOffer = new System.Collections.Generic.List<OfferWallItem>();
			foreach (OfferWallItem.OFFER_WALL_TYPE t in System.Enum.GetValues(typeof(OfferWallItem.OFFER_WALL_TYPE)))
			{
				GameObject lItem = new GameObject("Offer_" + t);
				lItem.transform.SetParent(g.transform);
				lItem.AddComponent<Button>();
				lPopup.listOffer.Add(lItem.AddComponent<OfferWallItem>());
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

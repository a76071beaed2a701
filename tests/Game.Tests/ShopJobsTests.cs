using StandIn;
using UnityEngine;
using Xunit;

public class ShopJobsTests
{
	// Opens the lobby's shop panel through its under-button.
	static void OpenShop()
	{
		Engine.RunFor(3f);
		Engine.Click("PVPLobbyMgr.LobbyButtonAction", "Shop");
		Engine.RunFor(1f);
	}

	[Fact]
	public void Job22BuyGoldWithDiamonds()
	{
		Account a = TestGame.RunToLobby(x => { x.Gold = 5000; x.Diamond = 115; });
		OpenShop();
		Assert.True(Engine.Press("ShopGold0"));
		Engine.RunFor(0.5f);
		Assert.True(Engine.Click("PurchaseGoldDiaPopup.OnClickPurchase", null));
		Engine.RunFor(2f);
		Assert.Equal(6000, a.Gold);
		Assert.Equal(105, a.Diamond);
		Assert.Equal(6000, GameManager.main.vUserData.aGold);
	}
}

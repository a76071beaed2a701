using UnityEngine;
using Xunit;

public class PopupTests
{
	static PopUpManager NewPopUpManager()
	{
		TestGame.Start();
		PopUpManager lManager = new GameObject("PopUpManager").AddComponent<PopUpManager>();
		Engine.Step();
		return lManager;
	}

	[Fact]
	public void MessageBoxOpensFromItsPrefabAndItsButtonsRunTheirCallbacksAndClose()
	{
		PopUpManager lManager = NewPopUpManager();
		int lOk = 0, lCancel = 0;

		CommonPopup lPopup = CommonPopup.MessageBox("quit?", null, UIPopupState.CANCEL, UIPopupImageList.NONE, null, s => lOk++, s => lCancel++);
		Assert.Equal("quit?", lPopup.vMessageLabel.text);
		Assert.Same(lPopup.GetComponent<PopUpManagerObject>(), lManager.PeekItem());
		Assert.Same(lManager.transform, lPopup.transform.parent);

		lPopup.OnClickedOk();
		Engine.Step();
		Assert.True(lPopup == null);
		Assert.Equal(1, lOk);
		Assert.Equal(0, lCancel);
		Assert.Null(lManager.PeekItem());

		lPopup = CommonPopup.MessageBox("quit?", null, UIPopupState.CANCEL, UIPopupImageList.NONE, null, s => lOk++, s => lCancel++);
		lPopup.OnClickedCancel();
		Engine.Step();
		Assert.True(lPopup == null);
		Assert.Equal(1, lOk);
		Assert.Equal(1, lCancel);
	}

	[Fact]
	public void BackKeyClosesTheTopPopupWithItsCancelAction()
	{
		PopUpManager lManager = NewPopUpManager();
		int lCancel = 0;
		CommonPopup lBottom = CommonPopup.MessageBox("bottom", null, UIPopupState.OK);
		CommonPopup lTop = CommonPopup.MessageBox("top", null, UIPopupState.CANCEL, UIPopupImageList.NONE, null, null, s => lCancel++);
		Assert.Equal(2, lManager.aStackCount);

		lManager.OnBackButton();
		Engine.Step();
		Assert.True(lTop == null);
		Assert.Equal(1, lCancel);
		Assert.Same(lBottom.GetComponent<PopUpManagerObject>(), lManager.PeekItem());

		int lQuit = 0;
		lManager.aOnQuitDelegate += () => lQuit++;
		lBottom.GetComponent<PopUpManagerObject>().vIgnoreBackBtn = true;
		lManager.OnBackButton();
		Engine.Step();
		Assert.False(lBottom == null);
		Assert.Equal(0, lQuit);
	}
}

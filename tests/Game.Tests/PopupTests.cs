/*
 * Checks the popup manager of the Loading scene: a message box opened through
 * CommonPopup.MessageBox sits under the manager on top of its stack. Its OK and cancel buttons
 * each run only their own callback and remove it. The back button closes the top popup through its
 * cancel action unless that popup ignores the back button.
 */
using UnityEngine;
using Xunit;

public class PopupTests
{
	/// The Loading scene's popup manager, once the tables are loaded and the login popup shows.
	static PopUpManager NewPopUpManager()
	{
		TestGame.Start();
		PlayerPrefs.SetInt("isPlayed", 1);
		Engine.LoadFirstScene("Launch");
		Assert.True(Engine.RunUntil(() => GameObject.Find("GuestButton") != null, 15f));
		return PopUpManager.main;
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
		// Unity destroys objects at the end of a frame, so one step is needed before the destroyed
		// popup compares equal to null.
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
		// With the bottom popup set to ignore the back button, the back key neither closes it nor
		// calls the quit delegate.
		lBottom.GetComponent<PopUpManagerObject>().vIgnoreBackBtn = true;
		lManager.OnBackButton();
		Engine.Step();
		Assert.False(lBottom == null);
		Assert.Equal(0, lQuit);
	}
}

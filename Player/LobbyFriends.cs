// The BattleLobby's friend parts (shared/notes/FLOW.md §1.4, jobs 31 and 32): the friend popups' portraits carry their
// DownloadProfileImage, the find popup's account text is an input field's text, a friend row's record panel holds
// its play button.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void LobbyFriends()
	{
		FriendListItem lItem = ((FriendListPopup)Resources.Load("Prefabs0/Popup/Popup_FriendList", typeof(FriendListPopup))).vFriendListItem;
		Portrait(lItem.vPortrait);
		Portrait(lItem.vRequestPlayPopup.vPortrait);
		if (lItem.vPanelFollowing.GetComponentInChildren<Button>(true) == null) Part<Button>(lItem.vPanelFollowing, "ButtonPlay");
		Portrait(((AcceptFriendPopup)Resources.Load("Prefabs0/Popup/Popup_AcceptFriend", typeof(AcceptFriendPopup))).vPortrait);
		Portrait(((ChoosePlayPopup)Resources.Load("Prefabs0/Popup/Popup_ChoosePlay", typeof(ChoosePlayPopup))).vPortrait);
		Text lInput = ((FindFriendPopup)Resources.Load("Prefabs0/Popup/Popup_FindFriend", typeof(FindFriendPopup))).vInputAccountGUID;
		if (lInput.GetComponent<InputField>() == null) lInput.gameObject.AddComponent<InputField>().textComponent = lInput;
	}

	static void Portrait(RawImage pPortrait)
	{
		if (pPortrait.GetComponent<DownloadProfileImage>() == null) pPortrait.gameObject.AddComponent<DownloadProfileImage>();
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Friend list: requests first, then followed friends, one row each, built from the hidden row
/// template. The list is fetched again from the server when the user data marks it as changed; the fetched
/// friends start offline until the socket names those who are connected.
/// </summary>
public class FriendListPopup : PopUpManagerObject
{
	public FriendListTitle vFriendTitle;
	public FriendListItem vFriendListItem;
	public Transform vListRoot;

	private List<FriendListItem> mItemList = new List<FriendListItem>();

	void Awake()
	{
		vFriendListItem.gameObject.SetActive(false);
	}

	public override void OnEnable()
	{
		base.OnEnable();

		if (GameManager.main.vUserData.aIsFriendUpdated)
		{
			RequestFriendList();
		}
		else
		{
			RefreshFriendList();
		}
	}

	public void RequestFriendList()
	{
		GameManager.main.vHttpNetwork.Request_FriendList(GameManager.main.GetMyPlatformProtocol().aFriends, delegate (int pError, object pResult) {
			if (pError == 0)
			{
				GameManager.main.vUserData.SetFriendData(pResult);
				GameManager.main.vUserData.SetFriendListUpdate(false);
				GameSocketNetwork.main.Request_ConnectedFriends();
			}

			RefreshFriendList();
		});
	}

	public void RefreshFriendList()
	{
		for (int i = 0; i < mItemList.Count; i++)
		{
			mItemList[i].Release();
			Destroy(mItemList[i].gameObject);
		}
		mItemList.Clear();

		List<GameUserData.GameUserFriend> lFriends = GameManager.main.vUserData.aPlayerRequestFriendList;
		lFriends.AddRange(GameManager.main.vUserData.aPlayerFollowingFriendList);

		for (int i = 0; i < lFriends.Count; i++)
		{
			FriendListItem lItem = Instantiate(vFriendListItem);
			lItem.transform.SetParent(vListRoot, false);
			lItem.gameObject.SetActive(true);
			lItem.Init(this, lFriends[i]);
			mItemList.Add(lItem);
		}
	}

	public void OnAceeptFriend(GameUserData.GameUserFriend pFriend)
	{
		AcceptFriendPopup lPopup = ObjectUtil.InstantiateComponentObject<AcceptFriendPopup>("Prefabs0/Popup/Popup_AcceptFriend");
		lPopup.Init(this, pFriend);
	}

	public void OnClickFindFriend()
	{
		ObjectUtil.InstantiateComponentObject<FindFriendPopup>("Prefabs0/Popup/Popup_FindFriend");
	}
}

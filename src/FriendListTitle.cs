using UnityEngine;

/// <summary>
/// Header of the friend list; its button switches the rows between the record view (Normal) and
/// the erase view.
/// </summary>
public class FriendListTitle : MonoBehaviour
{
	public enum EReviveStat
	{
		Normal = 0,
		Erase,
	}

	public EReviveStat aReviveStat { get; private set; }

	public void OnClickChangeStat()
	{
		aReviveStat = (aReviveStat == EReviveStat.Normal) ? EReviveStat.Erase : EReviveStat.Normal;

		GetComponentInParent<FriendListPopup>().RefreshFriendList();
	}
}

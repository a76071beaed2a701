/*
 * Closing this popup only asks the linked accessory lobby menu to select tab 1.
 */
using UnityEngine;

public class AccGachaContentPanel : PopUpManagerObject {

	public LobbyMenuAccGachaCraft vLobbyMenuAcc;

	public override void OnClickDestroy()
	{
		vLobbyMenuAcc.OnSelectTab (1);
	}
} // end class AccGachaContentPanel

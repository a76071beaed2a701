/*
 * A popup whose close action only hides it, so it can be reopened.
 */
using UnityEngine;

public class ToolTipPopup : PopUpManagerObject
{
	void Awake() {
	}
	
	override public void OnClickDestroy()
	{
		gameObject.SetActive(false);
	}
}

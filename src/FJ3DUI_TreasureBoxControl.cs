/*
 * Restarts optional one-shot effect objects for a treasure box. Each effect is played by turning
 * its object off and then on, so it runs again from the start even if it was already active.
 * OnEnable hides every effect, so the box always starts with none showing. Unassigned effects are
 * skipped.
 */
using UnityEngine;

public class FJ3DUI_TreasureBoxControl : MonoBehaviour {

	public GameObject DropStompFX;
	public GameObject BoxOpenFX;
	public GameObject BoxCloseFX;
	public GameObject BoxFXIdle;		
	public GameObject BoxClickFX;

	void OnEnable()
	{
		FXReset ();
	}


	public void FXStomp()
	{
		if (DropStompFX) {
			// Turning it off first makes the next SetActive(true) a real re-enable, which restarts
			// the effect.
			DropStompFX.SetActive (false);
			DropStompFX.SetActive (true);
		}
	}

	public void FXOpen()
	{
		if (BoxOpenFX) {
			BoxOpenFX.SetActive (false);
			BoxOpenFX.SetActive (true);
		}
	}

	public void FXClose()
	{
		if (BoxCloseFX) {
			BoxCloseFX.SetActive (false);
			BoxCloseFX.SetActive (true);
		}
	}

	public void FXIdle()
	{
		if (BoxFXIdle) {
			BoxFXIdle.SetActive (false);
			BoxFXIdle.SetActive (true);
		}
	}
	public void FXClick()
	{
		if (BoxClickFX) {
			BoxClickFX.SetActive (false);
			BoxClickFX.SetActive (true);
		}
	}

	public void FXReset()
	{
		if (DropStompFX) {
			DropStompFX.SetActive (false);
		}

		if (BoxOpenFX) {
			BoxOpenFX.SetActive (false);
		}

		if (BoxCloseFX) {
			BoxCloseFX.SetActive (false);
		}

		if (BoxFXIdle) {
			BoxFXIdle.SetActive (false);
		}

		if (BoxClickFX) {
			BoxClickFX.SetActive (false);
		}
	}
}

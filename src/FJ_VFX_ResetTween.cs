/*
 * Each time the object is enabled, rewinds and replays its TweenColor and TweenScale. Each flag
 * needs its component on this object.
 */
using UnityEngine;

public class FJ_VFX_ResetTween : MonoBehaviour {

	//parameter
	public bool ResetTweeenColor =true;
	public bool ResetTweenScale = true;

	void OnEnable () {
		if (ResetTweeenColor) {
			gameObject.GetComponent<TweenColor> ().ResetToBeginning ();
			gameObject.GetComponent<TweenColor> ().PlayForward ();

		}		
		if (ResetTweenScale) {
			gameObject.GetComponent<TweenScale> ().ResetToBeginning ();
			gameObject.GetComponent<TweenScale>().PlayForward();
		}
	}
}

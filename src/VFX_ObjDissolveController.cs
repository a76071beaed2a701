/*
 * Dissolves a target material in or out through its _dissolve value and shows a separate effect
 * object after a fade-in. OnEnable sets _dissolve to 1 and hides the effect, and caches the
 * material only when TargetObj is set, which the fade methods need.
 */
using UnityEngine;
using System.Collections;

public class VFX_ObjDissolveController : MonoBehaviour {

	public StagePlayer vPlayer;

	public StagePlayerGateWarpSkill stagePlayerGateWarpSkill;

	public GameObject TargetObj;
	public GameObject VFXObj;

	Material TargetMat;

	float DisVol = 0;

	public bool isExit =false;


	// Use this for initialization
	void OnEnable () {

		if (TargetObj) {
			TargetMat = TargetObj.GetComponent<Renderer> ().material;
			TargetMat.SetFloat ("_dissolve", 1f);
		}

		if (VFXObj) {
			VFXObj.SetActive (false);
		}

	}

	void Start()
	{
	}


	public void ObjFadeOut()
	{
		TargetMat.SetFloat ("_dissolve", 0f);

		// For the controlled player both fades run. Otherwise fade-out runs only when isExit is
		// set, and fade-in is instant when isExit is set.
		if (vPlayer.aIsControlPlayer == false) {

			if (isExit) {
				StartCoroutine (DissoolvePlus());
			}

		} else {
			StartCoroutine (DissoolvePlus ());
		}
			


		Debug.Log ("isExit =="+isExit);
		Debug.Log ("fadeOut");
	}

	public void ObjFadeIn()
	{
		TargetMat.SetFloat ("_dissolve", 1f);
		if (vPlayer.aIsControlPlayer == false) {
			
			if (isExit) {
				TargetMat.SetFloat ("_dissolve", 0f);
			} else {
				StartCoroutine (DissoolveMinus ());
			}

		} else {
			StartCoroutine (DissoolveMinus ());
		}

	}

		
	IEnumerator  DissoolvePlus()
	{


		if (VFXObj) {
			VFXObj.SetActive (false);
		}

		// Twenty steps of at least 0.015 s: step 1 gives 0.05 and step 20 gives 1.0.
		for (int i=1; i<=20; ++i) {



				yield return new WaitForSeconds (0.015f);
				DisVol = (i * 0.05f);
				TargetMat.SetFloat ("_dissolve", DisVol);


		}
	}

	IEnumerator  DissoolveMinus()
	{
		



		// Mirrors DissoolvePlus, from 0.95 down to 0 at step 20; only then is the effect shown.
		for (int i=1; i<=20; ++i) {

			yield return new WaitForSeconds (0.015f);
			DisVol = 1f - (i * 0.05f);
			TargetMat.SetFloat ("_dissolve", DisVol);
				
		}
		
		if (VFXObj) {
			VFXObj.SetActive (true);
		}



	}

}

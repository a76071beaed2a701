/*
 * Follows an opponent with a camera and shows a background behind it. Start caches the camera's
 * Animator and the background renderer, then hides both, so Start must run before TrackingOppPos.
 * TrackingOppPos shows them, copies the target's fadeScreenMat and starts tracking. LateUpdate
 * then aims the camera at the target's head and eases this object toward the target's x and y.
 * CloseCam hides both and stops tracking.
 */
using UnityEngine;

public class OpponentSkillCam : MonoBehaviour {

	bool isTrack = false;
	GameObject targetObj;

	public GameObject cam;

	Animator camAnim;
	StagePlayer targetPlayer;

	public GameObject oppBG;
	MeshRenderer bgRend;

	float value;

	// Use this for initialization
	void Start () {
		camAnim = cam.GetComponent<Animator> ();

		cam.SetActive (false);

		bgRend = oppBG.transform.GetComponentInChildren<MeshRenderer> ();

		oppBG.SetActive (false);
	}

	void LateUpdate () {
		if(isTrack)
		{
			// Value grows by 0.3 per second, so it wraps back to 0 after about 3.3 seconds.
			if(value>=1f)
			{
				value = 0f;
			}
			value +=Time.deltaTime*0.3f;

			Vector3 relativePos = targetPlayer.headPos.transform.position - cam.transform.position;
			relativePos.Normalize ();
			Quaternion rotation = Quaternion.LookRotation (relativePos);
			cam.transform.rotation = rotation;


			// Z is kept so only x and y follow the target; at 60 fps the first frame moves only
			// about 0.5% of the gap.
			transform.position = Vector3.Lerp(transform.position,new Vector3(targetObj.transform.position.x,targetObj.transform.position.y,transform.position.z),value); 

		}
	}

	public void TrackingOppPos(GameObject target)
	{
		if (!cam.activeSelf) {
			cam.SetActive (true);
		}

	
		targetObj = target;

		targetPlayer = target.GetComponent<StagePlayer> ();

		if (!oppBG.activeSelf) {
			oppBG.SetActive (true);
		}

		// A new Material copy is assigned on every call, so the target's own material is never
		// changed.
		bgRend.sharedMaterial = new Material(targetPlayer.fadeScreenMat);
	
				// Places the background at the opponent.
				oppBG.transform.position = targetPlayer.transform.position;
	



		isTrack = true;
	
	}

	public void CloseCam()
	{
		// Cleared first so LateUpdate stops using the old target.
		isTrack = false;

		if (cam.activeSelf) {
			cam.SetActive (false);
		}

		if (oppBG.activeSelf) {
			oppBG.SetActive (false);
		}
			

	}

	public void CamFallDown()
	{
		camAnim.SetTrigger ("FallDown");
	}

	public void CamLiftUp()
	{
		camAnim.SetTrigger ("LiftUp");
	}




}

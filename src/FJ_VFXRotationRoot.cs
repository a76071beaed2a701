/*
 * Each frame, tunes a particle system from how fast this object moves and flips particle rotation
 * to match the facing of a parent StagePlayer. When isFixedVelocity is false, speed is the
 * distance moved since last frame divided by deltaTime.
 */
using UnityEngine;

public class FJ_VFXRotationRoot : MonoBehaviour
{

	private ParticleSystem Ptc;

	private float velocity;
	private Vector3 previous;
	private float latePosX;

	public bool isFixedVelocity;
	public StagePlayer player;

	void OnEnable ()
	{
		Ptc = gameObject.GetComponent<ParticleSystem> ();	

		player = null;
		// May find nothing here, so LateUpdate keeps looking until a parent StagePlayer exists.
		player = GetComponentInParent<StagePlayer> ();
	}

	void LateUpdate ()
	{
		ParticleSystem.MainModule ptcMain = Ptc.main;
		ParticleSystem.EmissionModule ptcEM = Ptc.emission;


		float tempVelocity=0f;

		if (!isFixedVelocity) {
			velocity = (transform.position - previous).magnitude / Time.deltaTime;

			previous = transform.position;
			// Speed 10 gives 1 and a 0.4 s lifetime; speed 25 clamps to 2, giving 0.2 s. At 0 the
			// lifetime is left unchanged.
			float temp = Mathf.Clamp ((velocity / 10), 0.0f, 2.0f);			
			if (temp > 0.0f) ptcMain.startLifetime = 0.4f / temp;
			// Only a deltaTime fraction of the way toward the target: at speed 20 the target is
			// 60, and with deltaTime 0.02 the rate is 3 + 0.02 × 57 = 4.14.
			ptcEM.rateOverDistance = Mathf.Lerp (3.0f, Mathf.Clamp ((velocity - 15) * 12, 3, 60), Time.deltaTime);

			if(velocity>tempVelocity)
			{
				tempVelocity = velocity;
			}


		} else {
			ptcMain.simulationSpeed = 1;
		}


		if (player == null) {
			player = GetComponentInParent<StagePlayer> ();
		}

		if (player != null) {
			if (player.animDirection == StagePlayer.CharacterView.Left) {
				// 180 degrees in radians mirrors the particles for the left-facing view.
				ptcMain.startRotationY = Mathf.Deg2Rad * 180; //Left Dir

			} else {
				ptcMain.startRotationY = 0; //Right Dir
			}
		}
	}

}

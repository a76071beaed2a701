/*
 * During a shake, each frame sets a random x and y offset around the stored rest position, within
 * a range that shrinks linearly to zero, and the rest position is restored at the end.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes its object around its rest position for vDuration seconds, fading out.
/// </summary>
public class ShakeObject : MonoBehaviour
{
	public float vDuration = 0.3f;
	public float vAmplitude = 0.1f;

	private Vector3 mRestPosition;
	private Coroutine mShakeCoroutine;

	public void Shake()
	{
		// A shake already running keeps its saved rest position; reading it mid-shake would save
		// an offset spot and make the object drift.
		if (mShakeCoroutine != null)
			StopCoroutine(mShakeCoroutine);
		else
			mRestPosition = transform.localPosition;
		mShakeCoroutine = StartCoroutine(_Shake());
	}

	private IEnumerator _Shake()
	{
		for (float lTime = 0f; lTime < vDuration; lTime += Time.deltaTime)
		{
			float lAmplitude = vAmplitude * (1f - lTime / vDuration);
			transform.localPosition = mRestPosition + new Vector3(Random.Range(-lAmplitude, lAmplitude), Random.Range(-lAmplitude, lAmplitude), 0f);
			yield return null;
		}
		transform.localPosition = mRestPosition;
		mShakeCoroutine = null;
	}
}

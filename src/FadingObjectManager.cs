using UnityEngine;
using System.Collections;

/// <summary>
/// Fades its CanvasGroup in or out over vDuration seconds.
/// </summary>
public class FadingObjectManager : MonoBehaviour
{
	public CanvasGroup vCanvasGroup;
	public float vDuration = 0.5f;

	public IEnumerator ScrollObjects(bool pShow)
	{
		float lFrom = vCanvasGroup.alpha;
		float lTo = pShow ? 1f : 0f;
		float lTime = 0f;
		while (lTime < vDuration)
		{
			vCanvasGroup.alpha = Mathf.Lerp(lFrom, lTo, lTime / vDuration);
			yield return null;
			lTime += Time.deltaTime;
		}
		vCanvasGroup.alpha = lTo;
	}
}

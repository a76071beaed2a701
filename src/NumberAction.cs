using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Counts the Text on this object from a start to an end value over vDuration seconds, with
/// thousands separators, then runs the end action.
/// </summary>
public class NumberAction : MonoBehaviour
{
	public float vDuration = 0.5f;

	private Text mText;
	private Coroutine mCoroutine;

	public void Init(int pStart, int pEnd, Action pOnEnd = null)
	{
		if (mText == null)
		{
			mText = GetComponent<Text>();
		}

		StopNumberAction();
		mCoroutine = StartCoroutine(_CountNumber(pStart, pEnd, pOnEnd));
	}

	public void StopNumberAction()
	{
		if (mCoroutine != null)
		{
			StopCoroutine(mCoroutine);
			mCoroutine = null;
		}
	}

	private IEnumerator _CountNumber(int pStart, int pEnd, Action pOnEnd)
	{
		float lTime = 0f;
		while (lTime < vDuration)
		{
			mText.text = StringBuilderUtil.@get.GetNumberComma((long)Mathf.Lerp(pStart, pEnd, lTime / vDuration));
			yield return null;
			lTime += Time.deltaTime;
		}

		mText.text = StringBuilderUtil.@get.GetNumberComma(pEnd);
		mCoroutine = null;

		if (pOnEnd != null)
		{
			pOnEnd();
		}
	}
}

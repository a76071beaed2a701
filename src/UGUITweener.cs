/*
 * Update loads the delay the first time mDelayLeft is -1 and counts it down, then moves mFactor by
 * plus or minus 1/duration per second. It then wraps or reflects the factor by style before
 * sampling. mAmountPerDelta carries only the direction sign, and duration sets the speed. Begin
 * and ResetToBeginning set mDelayLeft back to -1 so the delay applies again.
 */
using UnityEngine;

/// <summary>
/// uGUI port of NGUI's tweener: after the delay the factor runs 0 to 1 over duration (once, looped
/// or ping-pong) and each frame's value goes to OnUpdate. A finished Once tween disables itself.
/// </summary>
public abstract class UGUITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;

	private float mAmountPerDelta = 1f;
	private float mFactor = 0f;
	private float mDelayLeft = -1f;

	private float aAmountPerDelta
	{
		get
		{
			// A duration of 0 or less gives 1000 per second, and Once then finishes on its first
			// frame.
			float lAmount = (duration > 0f) ? 1f / duration : 1000f;
			return (mAmountPerDelta < 0f) ? -lAmount : lAmount;
		}
	}

	void Update()
	{
		if (mDelayLeft < 0f)
		{
			mDelayLeft = delay;
		}
		// The frame on which the delay runs out still returns, so the factor starts moving on the
		// next frame; a delay of 0 moves it at once.
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= Time.deltaTime;
			return;
		}

		mFactor += aAmountPerDelta * Time.deltaTime;

		if (style == Style.Loop && mFactor > 1f)
		{
			// Keeps only the fraction: 1.2 becomes 0.2.
			mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			// Reflects and reverses: 1.1 becomes 0.9 heading down, and -0.05 becomes 0.05 heading
			// up.
			mFactor = (mFactor > 1f) ? 2f - mFactor : -mFactor;
			mAmountPerDelta = -mAmountPerDelta;
		}

		if (style == Style.Once && (duration <= 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		// Clamping here means every subclass's OnUpdate receives a factor between 0 and 1.
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	public void PlayForward()
	{
		mAmountPerDelta = 1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mDelayLeft = -1f;
		// A reversed tween restarts from 1, a forward one from 0.
		mFactor = (mAmountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public virtual void SetStartToCurrentValue() { }

	public virtual void SetEndToCurrentValue() { }

	public static T Begin<T>(GameObject go, float duration, float delay = 0f) where T : UGUITweener
	{
		T lComp = go.GetComponent<T>();
		if (lComp == null)
		{
			lComp = go.AddComponent<T>();
		}

		lComp.style = Style.Once;
		lComp.duration = duration;
		lComp.delay = delay;
		// When Begin reuses an existing component, it resets direction, factor and delay so the
		// tween restarts from the start.
		lComp.mAmountPerDelta = 1f;
		lComp.mFactor = 0f;
		lComp.mDelayLeft = -1f;
		lComp.enabled = true;
		return lComp;
	}
}

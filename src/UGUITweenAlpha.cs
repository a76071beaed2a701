/*
 * Tweens a CanvasGroup's alpha between from and to, driven by the UGUITweener base through
 * OnUpdate and SetStartToCurrentValue and SetEndToCurrentValue. The CanvasGroup is found or added
 * lazily on first access to value.
 */
using UnityEngine;

/// <summary>
/// Tween the object's alpha.
/// </summary>

public class UGUITweenAlpha : UGUITweener
{
	bool mCached = false;
	SpriteRenderer mSr;
	CanvasGroup mCanvasGroup;

	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

	[System.Obsolete("Use 'value' instead")]
	public float alpha { get { return this.value; } set { this.value = value; } }

	void Cache ()
	{
		// Reuses an existing CanvasGroup and adds one only when none is present.
		mCached = true;

		if (mCanvasGroup == null) 
		{
			CanvasGroup cg = this.GetComponent<CanvasGroup>();

			if(cg == null)
				mCanvasGroup = gameObject.AddComponent<CanvasGroup> ();
			else
				mCanvasGroup = cg;
		}
	}

	/// <summary>
	/// Tween's current value.
	/// </summary>
	public float value { 
		get {

			if (!mCached) Cache();

			return mCanvasGroup.alpha;
		}
	
		set {

			if (!mCached) Cache();

			mCanvasGroup.alpha = value;
		}
	}

	/// <summary>
	/// From 1 to 0 at factor 0.5 sets alpha 0.5.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished) { value = UnityEngine.Mathf.Lerp(from, to, factor); }

	static public UGUITweenAlpha Begin (GameObject go, float duration, float alpha, float delay = 0f)
	{
		UGUITweenAlpha comp = UGUITweener.Begin<UGUITweenAlpha>(go, duration, delay);
		// Starts from the current alpha so the tween continues from wherever the object is.
		comp.from = comp.value;
		comp.to = alpha;

		// A zero or negative duration jumps straight to the end value and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue () { from = value; }
	public override void SetEndToCurrentValue () { to = value; }
}

/*
 * Lerps the Graphic's colour between from and to by the tweener's factor, using the Graphic found
 * on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens the colour of the object's Graphic.
/// </summary>
public class UGUITweenColor : UGUITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	private Graphic mGraphic;

	public Color value
	{
		get { return _Graphic().color; }
		set { _Graphic().color = value; }
	}

	private Graphic _Graphic()
	{
		// The lookup is cached, but a missing Graphic is searched for again on every access.
		if (mGraphic == null)
		{
			mGraphic = GetComponent<Graphic>();
		}
		return mGraphic;
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}

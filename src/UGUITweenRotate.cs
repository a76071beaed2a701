using UnityEngine;

/// <summary>
/// Tweens the local rotation between two sets of euler angles.
/// </summary>
public class UGUITweenRotate : UGUITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}

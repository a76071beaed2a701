using UnityEngine;

/// <summary>
/// Cubic Bézier curve: p0 at time 0, p3 at time 1, p1 and p2 pull the path between.
/// </summary>
public class Bezier
{
	private Vector3 mP0;
	private Vector3 mP1;
	private Vector3 mP2;
	private Vector3 mP3;

	public Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		mP0 = p0;
		mP1 = p1;
		mP2 = p2;
		mP3 = p3;
	}

	public Vector3 GetPointAtTime(float t)
	{
		float u = 1.0f - t;
		return mP0 * (u * u * u) + mP1 * (3.0f * u * u * t) + mP2 * (3.0f * u * t * t) + mP3 * (t * t * t);
	}
}

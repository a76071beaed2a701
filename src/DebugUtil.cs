/*
 * Editor debugging helpers: an assert that logs instead of throwing, compact vector formatting,
 * line drawings of axes, a rectangle and a circle through Debug.DrawLine, and a marker sphere
 * spawner. Methods marked Conditional("UNITY_EDITOR") are stripped along with their call sites and
 * argument evaluation when that symbol is undefined, while both LogVector overloads exist in every
 * build.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// DebugUtil
/// </summary>
public class DebugUtil
{
    /// <summary>
    /// Segment count for DrawCircleY; 36 × 0.17453294 ≈ 6.2832 radians, about one full turn, so the
    /// last point lands back on the first.
    /// </summary>
    internal const int cCirclePrecision = 36;
    internal const float cCircleSnapRadian = 0.17453294f;

    [Conditional("UNITY_EDITOR")]
    public static void Assert(bool pCondition, string pMessage)
    {
        // Only logs an error; execution continues past a failed condition.
        if (!pCondition) Debug.LogError("Assert: " + pMessage);
    }
    public static string LogVector(Vector2 pVector)
    {
        // The 0.## format keeps at most two decimals and drops trailing zeros, e.g. (1.5, 2.256)
        // prints as (1.5,2.26).
        return string.Format("({0:0.##},{1:0.##})", pVector.x, pVector.y);
    }
    public static string LogVector(Vector3 pVector)
    {
        return string.Format("({0:0.##},{1:0.##},{2:0.##})", pVector.x, pVector.y, pVector.z);
    }

    /// <summary>
    /// DrawAxis()
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void DrawAxis(Vector3 pOrigin, Quaternion pRotation, float pScale, float pDuration, bool pDepthTest)
    {
        // Each basis vector is scaled, then rotated, so the red, green and blue lines show
        // pRotation's local X, Y and Z at pOrigin.
        var x_axis = pRotation * new Vector3(pScale, 0f, 0f);
        var y_axis = pRotation * new Vector3(0f, pScale, 0f);
        var z_axis = pRotation * new Vector3(0f, 0f, pScale);

        Debug.DrawLine(pOrigin, pOrigin + x_axis, Color.red, pDuration, pDepthTest);
        Debug.DrawLine(pOrigin, pOrigin + y_axis, Color.green, pDuration, pDepthTest);
        Debug.DrawLine(pOrigin, pOrigin + z_axis, Color.blue, pDuration, pDepthTest);
    }

    /// <summary>
    /// DrawAxis()
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void DrawAxis(float pScale, float pDuration, bool pDepthTest)
    {
        Debug.DrawLine(Vector3.zero, new Vector3(pScale, 0f, 0f), Color.red, pDuration, pDepthTest);
        Debug.DrawLine(Vector3.zero, new Vector3(0f, pScale, 0f), Color.green, pDuration, pDepthTest);
        Debug.DrawLine(Vector3.zero, new Vector3(0f, 0f, pScale), Color.blue, pDuration, pDepthTest);
    }

    /// <summary>
    /// DrawPlaneY()
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void DrawPlaneY(Rect pArea, float pY, Color pColor, float pDuration, bool pDepthTest)
    {
        // Rect x maps to world X and Rect y to world Z; the four edges run corner to corner and
        // close the outline at height pY.
        Debug.DrawLine(new Vector3(pArea.xMin, pY, pArea.yMin), new Vector3(pArea.xMin, pY, pArea.yMax), pColor, pDuration, pDepthTest);
        Debug.DrawLine(new Vector3(pArea.xMin, pY, pArea.yMax), new Vector3(pArea.xMax, pY, pArea.yMax), pColor, pDuration, pDepthTest);
        Debug.DrawLine(new Vector3(pArea.xMax, pY, pArea.yMax), new Vector3(pArea.xMax, pY, pArea.yMin), pColor, pDuration, pDepthTest);
        Debug.DrawLine(new Vector3(pArea.xMax, pY, pArea.yMin), new Vector3(pArea.xMin, pY, pArea.yMin), pColor, pDuration, pDepthTest);
    }

    /// <summary>
    /// DrawCircleY()
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void DrawCircleY(Vector3 pCenter, float pRadius, Color pColor, float pDuration, bool pDepthTest)
    {
        var p1 = pCenter;
        p1.z += pRadius;

        for (int i = 1; i <= (int)cCirclePrecision; ++i)
        {
            var p0 = p1;
            // Angle i × cCircleSnapRadian runs from +Z toward +X in the XZ plane; i = 0 would give
            // the starting point set above, so each segment joins the previous one.
            p1 = new Vector3(pCenter.x + pRadius * Mathf.Sin(i * cCircleSnapRadian), pCenter.y, pCenter.z + pRadius * Mathf.Cos(i * cCircleSnapRadian));
            Debug.DrawLine(p0, p1, pColor, pDuration, pDepthTest);
        }
    }

    /// <summary>
    /// CreateSphere()
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void CreateSphere(Vector3 pCenter, float pScale)
    {
        var sphereObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        var sphereTransform = sphereObject.transform;
        sphereTransform.position = pCenter;
        // A new primitive already has unit scale, so it is only rescaled when pScale differs; each
        // call leaves another sphere in the scene.
        if (pScale != 1f) sphereTransform.localScale = new Vector3(pScale, pScale, pScale);
    }
}

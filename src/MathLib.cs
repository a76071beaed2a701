/*
 * Static helpers that convert between a yaw angle in degrees and level facing rotations on the XZ
 * plane, plus a rectangle interpolation. Each GetDirectionY overload uses Atan2 of x over the
 * forward axis, so 0 degrees faces +Z and 90 faces +X, the same Y angle that GetRotation passes to
 * Quaternion.Euler. The Vector2 overloads treat y as world Z.
 */
using UnityEngine;


public class MathLib
{
    public const float cPI = 3.1415927F;
    public const float cTwoPI = cPI * 2.0F;

    //
    // functions
    //
    public static float GetDirectionY(Quaternion pRotation)
    {
        return pRotation.eulerAngles.y;
    }
    public static float GetDirectionY(CoordXZ pCoordVector)
    {
        // For example, (1, 0) gives 90, (0, -1) gives 180 and (-1, 0) gives -90. Results range
        // over -180 to 180, while the Quaternion overload reads eulerAngles.y in 0 to 360.
        float lDirectionY = Mathf.Atan2(pCoordVector.x, pCoordVector.z) * Mathf.Rad2Deg;
        return lDirectionY;
    }

    public static float GetDirectionY(Vector2 pWorldVector2)
    {
        float lDirectionY = Mathf.Atan2(pWorldVector2.x, pWorldVector2.y) * Mathf.Rad2Deg;
        return lDirectionY;
    }
    public static float GetDirectionY(Vector3 pWorldVector3)
    {
        float lDirectionY = Mathf.Atan2(pWorldVector3.x, pWorldVector3.z) * Mathf.Rad2Deg;
        return lDirectionY;
    }

    public static Quaternion GetRotation(float pDirectionY)
    {
        return Quaternion.Euler(0.0f, pDirectionY, 0.0f);
    }
    public static Quaternion GetRotation(CoordXZ pCoordVector)
    {
        return Quaternion.LookRotation(CoordXZ.ToWorld(pCoordVector));
    }

    public static Quaternion GetRotation(Vector2 pWorldVector2)
    {
        return Quaternion.LookRotation(new Vector3(pWorldVector2.x, 0.0f, pWorldVector2.y));
    }
    /// <summary>
    /// Dropping Y keeps the rotation level, facing the vector's horizontal direction.
    /// </summary>
    public static Quaternion GetRotation(Vector3 pWorldVector3)
    {
        return Quaternion.LookRotation(new Vector3(pWorldVector3.x, 0.0f, pWorldVector3.z));
    }

    /// <summary>
    /// Interpolates the four edges rather than position and size, with the factor clamped to 0..1
    /// by Mathf.Lerp. From (0, 0, 10, 10) to (10, 10, 20, 20) at 0.5, the edges become 5, 5, 20,
    /// 20, which gives Rect(5, 5, 15, 15).
    /// </summary>
    public static Rect Lerp(Rect pLerpFrom, Rect pLerpTo, float pLerpFactor)
    {
        float lMinX = Mathf.Lerp(pLerpFrom.xMin, pLerpTo.xMin, pLerpFactor);
        float lMinY = Mathf.Lerp(pLerpFrom.yMin, pLerpTo.yMin, pLerpFactor);
        float lMaxX = Mathf.Lerp(pLerpFrom.xMax, pLerpTo.xMax, pLerpFactor);
        float lMaxY = Mathf.Lerp(pLerpFrom.yMax, pLerpTo.yMax, pLerpFactor);
        return new Rect(lMinX, lMinY, lMaxX - lMinX, lMaxY - lMinY);
    }
}

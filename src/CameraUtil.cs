using UnityEngine;

/// <summary>
/// Camera utility.
/// </summary>
public class CameraUtil
{
    /// <summary>
    /// Get fixed aspect ratio viewport.
    /// </summary>
    /// <param name="pAspectWidth">aspect width.</param>
    /// <param name="pAspectHeight">aspect height.</param>
    /// <returns>the valid viewport rectangle</returns>
    /// <example>
    /// // valid viewport
    /// ┌───────────────────────────┐
    /// │         margin            │
    /// └───────────────────────────┘
    /// ┌─────────┐ ┌─────────┐
    /// │         │ │         │
    /// │margin.x │ │         │  margin.x
    /// │         │ │         │
    /// └─────────┘ └─────────┘
    /// ┌───────────────────────────┐
    /// │         margin            │
    /// └───────────────────────────┘
    /// </example>
    public static Rect GetFixedAspectRatioViewport(float pAspectWidth, float pAspectHeight)
    {
        // Ratios are height over width; pAspectWidth and Screen.width must be nonzero.
        float lViewPortAspectRatio = pAspectHeight / pAspectWidth;
        float lScreenAspectRatio = (float) Screen.height / Screen.width;

        // vertical margin
        if (lViewPortAspectRatio < lScreenAspectRatio)
        {
            // 16:9 on a 4:3 screen gives 0.5625 against 0.75, so margin = (1 - 0.75) * 0.5 = 0.125
            // and the rect is (0, 0.125, 1, 0.75).
            float lMarginY = (1f - (lViewPortAspectRatio / lScreenAspectRatio)) * 0.5f;
            Rect lVerticalMargin = new Rect(
                0f, lMarginY
                , 1f, 1f - (lMarginY * 2f)
                );
            return lVerticalMargin;
        }
        //  horizontal margin
        else
        {
            // 4:3 on a 16:9 screen gives 0.75 against 0.5625, so margin = 0.125 and the width is
            // 0.75. Equal ratios land here with no margin.
            float lMarginX = (1f - (lScreenAspectRatio / lViewPortAspectRatio)) * 0.5f;
            Rect lHorizontalMargin = new Rect(
                lMarginX, 0f,
                1f - (lMarginX * 2f), 1f
                );
            return lHorizontalMargin;
        }
    }

    /// <summary>
    /// Gets the touch position.
    /// </summary>
    /// <returns>true, it touch plane else false</returns>
    public static bool GetTouchPosition(Camera pCamera, Plane pTouchPlane, Vector2 pTouchPoint, out Vector3 oTouchPosition)
    {
        Ray lRayFromCameraToTouchPosition = pCamera.ScreenPointToRay(pTouchPoint);

        float lEnter;
        // Raycast fails when the ray is parallel to the plane or the plane is behind the camera;
        // oTouchPosition is then zero.
        if (pTouchPlane.Raycast(lRayFromCameraToTouchPosition, out lEnter))
        {
            oTouchPosition = lRayFromCameraToTouchPosition.GetPoint(lEnter);
            return true;
        }

        oTouchPosition = Vector3.zero;
        return false;
    }
}

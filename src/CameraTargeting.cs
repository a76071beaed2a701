/*
 * Each frame, places this object at fixed Euler angles and a fixed distance from an offset point,
 * plus the target's position if one is set. It also runs in edit mode.
 */
using UnityEngine;

/// <summary>
/// Camera targeting.
/// </summary>
[ExecuteInEditMode]
public class CameraTargeting : MonoBehaviour
{
    #region instance
    public Camera vCamera;

    public Vector3 vViewOffset = Vector3.zero;

    public Vector3 vViewAngles = new Vector3(45f, 45f, 0f);

    public float vViewDistance = 50;

    public Transform vViewTarget;

    public KeyCode vApplicationExitKey;

    private Transform mTransform;
    #endregion


    #region MonoBehaviour methods
    void Start()
    {
        mTransform = transform;

        if (vCamera == null)
        {
            vCamera = GetComponent<Camera>();

            if (vCamera == null)
            {
                Logger.LogError("vCamera is empty - " + this);
            }
        }
    }

    void LateUpdate()
    {
        // The negative z puts the camera behind the point along its own forward axis.
        Vector3 lZDistance = new Vector3(0f, 0f, -vViewDistance);

        mTransform.rotation = Quaternion.Euler(vViewAngles);
        // With angles (45, 45, 0) and distance 50, rotating (0, 0, -50) places the camera 50 units
        // back along its view direction from vViewOffset.
        mTransform.position = vViewOffset + (mTransform.rotation * lZDistance);

        if (vViewTarget != null)
        {
            mTransform.position += vViewTarget.position;
        }

        // if camera type is Orthographic then it change the size of the camera's view
        if (vCamera != null && vCamera.orthographic)
        {
            // Orthographic size follows the distance, so changing vViewDistance zooms an
            // orthographic view as well.
            vCamera.orthographicSize = vViewDistance;
        }
    }
    #endregion
}

/*
 * Copies the main camera's pose and projection onto each sub camera so they all render the same
 * view. It also runs in edit mode. The two methods are independent and run only when called.
 */
using UnityEngine;

/// <summary>
/// Camera group.
/// </summary>
[ExecuteInEditMode]
public class CameraGroup : MonoBehaviour
{
    #region instance
    public Camera mainCamera;

    public Camera[] subCameras;
    #endregion


    #region methods
    public void SyncSubCameraTransforms()
    {
        // set transform
        Transform lMainCameraTransform = mainCamera.transform;
        for (int iSubCamera = 0; iSubCamera < subCameras.Length; ++iSubCamera)
        {
            Camera lSubCamera = subCameras[iSubCamera];
            // copeing inspector value / (main camera only)
            {
                Transform lSubCameraTransform = lSubCamera.transform;
                // Parenting first and then copying the world position and rotation puts each sub
                // camera on the main camera's pose, and as a child it keeps following it.
                lSubCameraTransform.parent = lMainCameraTransform;
                lSubCameraTransform.position = lMainCameraTransform.position;
                lSubCameraTransform.rotation = lMainCameraTransform.rotation;
                // Local scale is copied while the sub camera is now a child, so when the main
                // camera has no parent, a main scale of 2 gives the sub camera a world scale of 4.
                lSubCameraTransform.localScale = lMainCameraTransform.localScale;
            }
        }
    }

    public void SyncSubCameraProjections()
    {
        // set projection
        for (int iSubCamera = 0; iSubCamera < subCameras.Length; ++iSubCamera)
        {
            Camera lSubCamera = subCameras[iSubCamera];

            // copeing inspector value / (main camera only)
            {
                lSubCamera.orthographic = mainCamera.orthographic;
                // Only the value matching the copied mode is set; the other setting keeps its own
                // value.
                if (lSubCamera.orthographic)
                {
                    lSubCamera.orthographicSize = mainCamera.orthographicSize;
                }
                else
                {
                    lSubCamera.fieldOfView = mainCamera.fieldOfView;
                }
            }
        }
    }
    #endregion
}

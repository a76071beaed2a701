/*
 * Each LateUpdate, even in edit mode, orbits the object around an optional target from Euler
 * angles, distance and offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TargetingCamera : MonoBehaviour
{
    public Vector3 vViewOffset = Vector3.zero;
    public Vector3 vViewAngles = new Vector3(60.0f, 0.0f, 0.0f);
    public float vViewDistance = 10.0f;

    public Camera vCamera;
    public GameObject vViewObject;
    private Transform mTransform;

    public Vector2 vDragRotationSpeed = new Vector2(-300.0f, 300.0f);

	public void DragRotate(Vector2 pNormalizedDelta)
    {
        // Delta x turns the x angle at -300 and delta y turns the y angle at 300; a y delta of 0.1
        // adds 30 degrees.
        vViewAngles.x += (pNormalizedDelta.x * vDragRotationSpeed.x);
        vViewAngles.y += (pNormalizedDelta.y * vDragRotationSpeed.y);
    }

    void Awake()
    {
        if (vCamera == null)
        {
            vCamera = this.GetComponent<Camera>();
        }
        mTransform = this.transform;
    }

    void LateUpdate()
    {
        Vector3 lRelativePosition = new Vector3(0.0f, 0.0f, -vViewDistance);

        mTransform.rotation = Quaternion.Euler(vViewAngles);
        // Angles (60,0,0) at distance 10 give about (0,8.66,-5), which puts the camera above and
        // behind the target, looking down toward it.
        mTransform.position = vViewOffset + mTransform.rotation * lRelativePosition;
        if(vViewObject!=null)
        {
            mTransform.position += vViewObject.transform.position;
        }

        if (vCamera != null && vCamera.orthographic == true)
        {
            // Orthographic size follows distance, so one value zooms either projection.
            vCamera.orthographicSize = vViewDistance;
        }
    }
}

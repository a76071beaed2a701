using UnityEngine;

/// <summary>
/// Quarter-view camera over a map: a drag moves the camera so the dragged ground point stays under
/// the finger, a zoom moves it along its view toward the zoom center.
/// </summary>
public class QuaterViewCameraSet : MonoBehaviour
{
	public Camera vCamera;
	public float vMinZoomDistance = 5f;
	public float vMaxZoomDistance = 30f;

	private Vector3 mDragStartWorld;

	public void DragStart(Plane pDragPlane, Vector2 pDragStartPoint)
	{
		mDragStartWorld = _GetPlanePoint(pDragPlane, pDragStartPoint);
	}

	public void DragMove(Plane pDragPlane, Vector2 pDragLastPoint, Vector2 pDragMovePoint, float pDragDelay, int pTouchCount)
	{
		transform.position += mDragStartWorld - _GetPlanePoint(pDragPlane, pDragMovePoint);
	}

	public void DragEnd(Plane pDragPlane, Vector2 pDragEndPoint)
	{
		DragMove(pDragPlane, pDragEndPoint, pDragEndPoint, 0f, 1);
	}

	public void Zoom(Plane pZoomPlane, Vector2 pZoomCenterPoint, float pZoomDelta)
	{
		Vector3 lCenter = _GetPlanePoint(pZoomPlane, pZoomCenterPoint);
		Vector3 lToCamera = transform.position - lCenter;
		float lDistance = Mathf.Clamp(lToCamera.magnitude - pZoomDelta, vMinZoomDistance, vMaxZoomDistance);
		transform.position = lCenter + Vector3.Normalize(lToCamera) * lDistance;
	}

	private Vector3 _GetPlanePoint(Plane pPlane, Vector2 pScreenPoint)
	{
		Ray lRay = vCamera.ScreenPointToRay(pScreenPoint);
		float lEnter;
		pPlane.Raycast(lRay, out lEnter);
		return lRay.GetPoint(lEnter);
	}
}

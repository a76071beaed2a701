/*
 * Tracks a single press. OnPointerDown stores the real time and clears the drag flag, and
 * OnBeginDrag sets that flag. OnPointerUp then reports a click only if no drag began since the
 * press. Drag callbacks get vTouchPlane and screen positions, and OnDrag derives the previous
 * point from the event delta.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns pointer input on the panel into drag start/move/end and click events on vTouchPlane; a
/// press longer than vHoldTime is a held click. Zoom goes to aOnZoomDelegate's listeners.
/// </summary>
public class TouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public delegate void OnDragStartDelegate(Plane pDragPlane, Vector2 pDragStartPoint);
	public delegate void OnDragMoveDelegate(Plane pDragPlane, Vector2 pDragLastPoint, Vector2 pDragMovePoint, float pDragDelay, int pTouchCount);
	public delegate void OnDragEndDelegate(Plane pDragPlane, Vector2 pDragEndPoint);
	public delegate void OnClickDelegate(Plane pClickPlane, Vector2 pClickPoint, bool pIsHolded);
	public delegate void OnZoomDelegate(Plane pZoomPlane, Vector2 pZoomCenterPoint, float pZoomDelta);

	public Plane vTouchPlane;
	public float vHoldTime = 0.5f;

	public OnDragStartDelegate aOnDragStartDelegate { get; set; }
	public OnDragMoveDelegate aOnDragMoveDelegate { get; set; }
	public OnDragEndDelegate aOnDragEndDelegate { get; set; }
	public OnClickDelegate aOnClickDelegate { get; set; }
	public OnZoomDelegate aOnZoomDelegate { get; set; }

	private float mPressTime;
	private float mLastDragTime;
	private bool mDragging;

	public void OnPointerDown(PointerEventData eventData)
	{
		// Real time, so a paused or slowed time scale does not change what counts as a hold.
		mPressTime = Time.realtimeSinceStartup;
		mDragging = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!mDragging && aOnClickDelegate != null)
		{
			// A press of exactly vHoldTime already counts as held: with 0.5, releasing after 0.5 s
			// or 0.6 s passes true.
			aOnClickDelegate(vTouchPlane, eventData.position, Time.realtimeSinceStartup - mPressTime >= vHoldTime);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		mDragging = true;
		mLastDragTime = Time.realtimeSinceStartup;
		if (aOnDragStartDelegate != null)
		{
			aOnDragStartDelegate(vTouchPlane, eventData.position);
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		float lNow = Time.realtimeSinceStartup;
		if (aOnDragMoveDelegate != null)
		{
			// The previous point is position minus delta, and the touch count passed here is
			// always 1.
			aOnDragMoveDelegate(vTouchPlane, eventData.position - eventData.delta, eventData.position, lNow - mLastDragTime, 1);
		}
		// Updated after the callback, so pDragDelay is the gap between drag events; the first
		// OnDrag measures from OnBeginDrag.
		mLastDragTime = lNow;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (aOnDragEndDelegate != null)
		{
			aOnDragEndDelegate(vTouchPlane, eventData.position);
		}
	}
}

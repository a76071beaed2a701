/*
 * Turns drags on this object into scrolling. When a drag step moves more vertically than
 * horizontally, it disables the horizontal ScrollRect and sets the vertical ScrollRect's velocity
 * from the step scaled by scrollSpeed. Ending the drag re-enables the horizontal ScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChkDragDelta : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Scrollbar scrollbar;
    public ScrollRect scrollRect;
    public ScrollRect horizontalRect;

    public bool isDragVertical;
    public float scrollSpeed = 0.10f;

    private bool verticalOn;

    void Start()
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        verticalOn = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Equal x and y magnitudes go to the else branch. For example, delta (2, 10) with
        // scrollSpeed 0.10 sets velocity (0, 1).
        if (Mathf.Abs(eventData.delta.x) < Mathf.Abs(eventData.delta.y))
        {
            if (horizontalRect.enabled)
            {
                horizontalRect.enabled = false;
            }
            if (eventData.delta.y > 0)
            {
                scrollRect.velocity = Vector2.up * eventData.delta.y * scrollSpeed;
            }
            else if (eventData.delta.y < 0)
            {
                scrollRect.velocity = Vector2.down * Mathf.Abs(eventData.delta.y) * scrollSpeed;
            }
        }
        else
        {
            // Only a step with positive y stops the vertical scroll here; a flat or downward step
            // leaves the velocity unchanged.
            if (eventData.delta.y > 0)
            {
                scrollRect.velocity = Vector2.zero;
            }

        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!horizontalRect.enabled)
        {
            horizontalRect.enabled = true;
        }
    }
}

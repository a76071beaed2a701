/*
 * Turns pointer gestures over the tutorial popup into page changes. The drag's start and end
 * positions pick a direction when the popup is idle, and a plain pointer-up advances a page.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialBEPopupInput : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler {
	TutorialBEPopup 	aTutorialPopup;

	bool				mIsDrag;

	public Vector3		dragPos;
	public Vector3		startPos;
	float 				mDragSensetive = 150;

	void Awake () {
		aTutorialPopup = FindObjectOfType<TutorialBEPopup> ();
	}

    public void OnBeginDrag (PointerEventData eventData) {
		startPos = eventData.position;
		mIsDrag = true;
	}

    public void OnDrag (PointerEventData eventData) {
		dragPos = eventData.position;
	}

    public void OnEndDrag (PointerEventData eventData) {
		var deltaX = startPos.x - dragPos.x;
		var deltaY = startPos.y - dragPos.y;
		var delta = deltaX + deltaY;

		if(Mathf.Abs(delta) * 0.5f > 1f)
		{
			Debug.Log (deltaX);
		}

		// deltaX is positive for a leftward drag. Dragging 200 px right gives deltaX -200, deltaY
		// 0 and delta -200, so the previous page shows. Dragging 200 px left gives deltaX 200 >
		// deltaY, which reaches DoClick and advances.
		if (!aTutorialPopup.aIsScrolling && mIsDrag) {
			if (deltaX < deltaY) {
				if (delta < 0) {
				
					if (aTutorialPopup.mPageIdx == 0) {
						if (Mathf.Abs (deltaX) <= 100f) {
							mIsDrag = false;
							DoClick ();
						}
					}
					else{
						aTutorialPopup.ShowPrevPage ();
					}
				}
				else if (delta > 0) {
					aTutorialPopup.ShowNextPage ();
				}
		    }
			else {
				mIsDrag = false;
				DoClick ();
			}
		}
        else
        {
            DoClick();
        }
		mIsDrag = false;
    }

    void DoClick() {
		// While mIsDrag is set, a pointer-up does nothing, so a drag is handled only by OnEndDrag.
		if (!aTutorialPopup.aIsScrolling && !mIsDrag) {
			aTutorialPopup.ShowNextPage ();
		}
	}

    public void OnPointerUp (PointerEventData eventData) {
		DoClick ();
	}

    public void OnPointerDown (PointerEventData eventData) {
	}
}

using UnityEngine;
using UnityEngine.EventSystems;

public class PvPLobbySwipeReceiverExtend : PvpLobbySwipeRiciver, IPointerClickHandler
{

    /// <summary>
    /// After a drag, the click that follows is ignored so a swipe does not also switch the
    /// character.
    /// </summary>
    public int vDirectionValue;
    //UI를 드래그 시 따라가는 방향 설정 (-1 = 왼쪽 / 1 = 오른쪽)

    public float vDragDistanceValue;
    //해당 값보다 이상 움직였을때만 slide 되도록 함 (기본 0값은 드래그정도와 무관하게 무조건 slide 됨)

    private bool mIsDrag;

    
    public void OnPointerClick(PointerEventData eventData)
    {

        if (mIsDrag)
            return;

        
        int lSelectDirection = 0;

        if (vDirectionValue == 1)
        {

            // Moves only when a character exists in that direction, so the index stays between 0
            // and count-1.
            if (vMenuMatch.vSelectCharacter.characters.Count - 1 > vMenuMatch.aSelectCharacterIdx)
            {

                lSelectDirection = 1;

            }

        }

        else if (vDirectionValue == -1)
        {

            if (vMenuMatch.aSelectCharacterIdx > 0)
            {

                lSelectDirection = -1;

            }

        }
        if (lSelectDirection != 0)
        {
            vMenuMatch.vSelectCharacter.SwitchCharacter(lSelectDirection);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // The distance from the press position is checked, so the last drag event decides whether
        // the swipe is passed to the base class at the end.
        if (Mathf.Abs(eventData.position.x - eventData.pressPosition.x) >= vDragDistanceValue)
        {

            mIsDrag = true;

        }

        else
        {

            mIsDrag = false;

        }

        base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {

        if (mIsDrag)
        {

            base.OnEndDrag(eventData);
        }

        mIsDrag = false;
    }
}

/*
 * Turns horizontal drags into selection steps for a match lobby, depending on target: World steps
 * through stages while the drag is in progress, and Character steps through characters once the
 * drag ends. OnBeginDrag records the starting x and OnDrag measures against it. OnDrag also stores
 * the total offset from the press point in mEndPos, which OnEndDrag reads. All selection state and
 * the stage and character switchers live on vMenuMatch, so it must be assigned for either mode to
 * work.
 */
using UnityEngine;
using UnityEngine.EventSystems;



public class PvpLobbySwipeRiciver : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public enum SwipeRicieverType
    {
        World = 0,
        Character
    }

    public SwipeRicieverType target;
    public float dragSensitive = 2.0f;
    /// <summary>
    /// Screen x that the current stage step is measured from. It is set at drag start and moved to
    /// the pointer after each stage switch, so one long drag can step several times.
    /// </summary>
    float dragPos;

    public AssetInfo vCharacterMoveSound;
    public AssetInfo vStageMoveSound;

    public LobbyMenuMatch vMenuMatch;

    protected Vector3 mEndPos;

    // Use this for initialization
    void Awake()
    {
        if (vCharacterMoveSound == null)
            Logger.LogError("vCharacterMoveSound is empty - " + this);

        if (vStageMoveSound == null)
            Logger.LogError("vStageMoveSound is empty - " + this);

        if (vMenuMatch == null)
            Logger.LogError("vMenuMatch is empty - " + this);
    }


    #region IBeginDragHandler implementation
    public void OnBeginDrag(PointerEventData eventData)
    {
        dragPos = eventData.position.x;
    }
    #endregion

    #region IDragHandler implementation
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (target == SwipeRicieverType.World)
        {
            int dir = 0;
            // The threshold in pixels is half the width one stage would take across the screen,
            // scaled by dragSensitive. For example, a 1080 px screen with 4 stages and sensitivity
            // 2 gives 1080 / 4 * 0.5 * 2 = 270 px.
            float fStageOffsetRaio = Screen.width / (vMenuMatch.vStage.aStageCount) * 0.5f * dragSensitive;
            float fWorldDragDelta = dragPos - eventData.position.x;

            if (Mathf.Abs(fWorldDragDelta) > fStageOffsetRaio)
            {
                // A positive delta means the pointer moved left of dragPos, which steps back a
                // stage. At the first or last stage dir stays 0, yet the sound and SwitchStage(0)
                // still run.
                if (fWorldDragDelta > 0)
                {
                    if (vMenuMatch.aSelectStageIdx > 0)
                        dir = -1;
                }
                else
                {
                    if (vMenuMatch.aSelectStageIdx < vMenuMatch.vStage.aStageCount - 1)
                        dir = 1;
                }

                SoundManager.main.PlayUi(vStageMoveSound);
                vMenuMatch.vStage.SwitchStage(dir);

                dragPos = eventData.position.x;
            }
        }
        // The whole drag from the press position is kept, so the character direction follows the
        // total movement.
        mEndPos = (Vector3)(eventData.position - eventData.pressPosition);
    }
    #endregion

    #region IEndDragHandler implementation
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        float fDragOffsetX = mEndPos.x;
        float fDragOffsetY = mEndPos.y;

        int lCharacterDir = 0;

        if (target == SwipeRicieverType.Character)
        {
            // Only the sign of the total horizontal offset matters, so any leftward drag advances
            // one character and any rightward drag goes back one. There is at most one step per
            // drag.
            if (fDragOffsetX < 0.0f)
            {
                //우에서 좌, 정수 위치로 이동 다음 캐릭터

                if (vMenuMatch.vSelectCharacter.characters.Count - 1 > vMenuMatch.aSelectCharacterIdx)
                    lCharacterDir = 1; // 제일 마지막 캐릭터가 아니라면
            }
            else if (fDragOffsetX > 0.0f)
            {
                // 좌에서 우 이전 캐릭터
                if (vMenuMatch.aSelectCharacterIdx > 0)
                    lCharacterDir = -1; // 첫번째 캐릭터가 아니라면...
            }

            if (lCharacterDir != 0)
            {
                SoundManager.main.PlayUi(vCharacterMoveSound);
                vMenuMatch.vSelectCharacter.SwitchCharacter(lCharacterDir);
            }
        }
    }
    #endregion
}

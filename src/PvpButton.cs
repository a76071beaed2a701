/*
 * Handles pointer input for the versus-mode lobby buttons. PvpButton passes pointer down, up and
 * click to the virtual methods PointerDown, PointerUp and ButtonAction. PvpButtonUnder empties the
 * two press methods, so it runs no press animation. Its click reports its index and button type to
 * PVPLobbyMgr.sMain, and Move slides it between two anchor children of its slot. The press sound
 * still plays for both classes, because OnPointerDown is not overridden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lobby button for versus mode: plays a sound and the press animation on pointer down, and runs
/// ButtonAction on a click.
/// </summary>
public class PvpButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public enum PvpButtonType
    {
        Setup,
        Rename,
        ShopGold,
        ShopCash,
        Offerwall,
        Achievement,
        MailBox,
        StartGame,
        PreStage,
        NextStage,
        CharacterInfo,
        Shop,
        Matching,
        Accessory,
        MoreGame,
        PreCharacter,
        NextCharacter
    }
    public PvpButtonType vButtonType;
    public SoundRelayInspector vSoundRelay;

    public Animator anim;

    private void Awake()
    {
        // A missing relay is only logged here. OnPointerDown still calls it on every press.
        if (vSoundRelay == null)
        {
            Logger.LogError("vSoundRelay is Empty - " + this);
        }
    }

    private void Start()
    {
        // If no Animator is assigned, the one on the same object is used. If there is none, anim
        // stays null and the press triggers are skipped.
        if (null == anim)
        {
            anim = GetComponent<Animator>();
        }
    }

    #region EVENT_HANDLER
    public void OnPointerDown(PointerEventData eventData)
    {
        // The sound plays on every press, even if the pointer is later released somewhere else and
        // no click follows.
        vSoundRelay.OnClickPlaySound();
        PointerDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PointerUp();
    }

    // A click comes only when the pointer is released over the button it was pressed on.
    public void OnPointerClick(PointerEventData eventData)
    {
        ButtonAction();
    }
    #endregion
    public virtual void PointerDown()
    {
        if (null != anim)
        {
            anim.SetTrigger("PressDown");
        }
    }

    public virtual void PointerUp()
    {
        if (null != anim)
        {
            anim.SetTrigger("PressUp");
        }
    }

    /// <summary>
    /// Does nothing in the base class. Subclasses override it to act on a click.
    /// </summary>
    public virtual void ButtonAction()
    {

    }
}

public class PvpButtonUnder : PvpButton
{
    public enum Direction
    {
        Right,
        Left
    }

    /// <summary>
    /// Selects the slot in vUnderButtonPos, and index 4 drives the ActiveL parameter instead of
    /// ActiveR.
    /// </summary>
    public int index;
    public Direction currentDirection;
    public UnityEngine.UI.Image buttonSprite;
    public Sprite activeSrc;
    public Sprite deactiveSrc;
    public Animator buttonAnim;

    private void Awake()
    {
    }

    public override void PointerDown()
    {
    }


    public override void PointerUp()
    {
    }

    public void Move(Direction direction)
    {
        GameObject pDestination = null;
        if (direction == Direction.Right)
        {
            // Child 1 of the slot is the right anchor and child 0 is the left.
            pDestination = PVPLobbyMgr.sMain.vContents.vUnderButtonPos[index].transform.GetChild(1).gameObject;
        }
        else
        {
            pDestination = PVPLobbyMgr.sMain.vContents.vUnderButtonPos[index].transform.GetChild(0).gameObject;
        }

        currentDirection = direction;
        StartCoroutine(MoveObject(pDestination));
    }
    public void AnimTrigger(bool isOn)
    {
        // The active sprite is set before the animator flag turns on. The inactive sprite is set
        // after the flag turns off.
        if (isOn)
        {
            buttonSprite.sprite = activeSrc;          
            if (index == 4)
            {
                buttonAnim.SetBool("ActiveL", true);
            }
            else
            {
                buttonAnim.SetBool("ActiveR", true);
            }
        }
        else
        {
            if (index == 4)
            {
                buttonAnim.SetBool("ActiveL", false);
            }
            else
            {
                buttonAnim.SetBool("ActiveR", false);
            }
            buttonSprite.sprite = deactiveSrc;
        }
    }
    /// <summary>
    /// The lobby manager hears which under button is now active before it runs that button's
    /// action.
    /// </summary>
    public override void ButtonAction()
    {
        PVPLobbyMgr.sMain.SetCurrentActiveUnderButton(index);

        PVPLobbyMgr.sMain.LobbyButtonAction(vButtonType);
    }

    // =================================================================
    //  FUNC
    // =================================================================
    private System.Collections.IEnumerator MoveObject(GameObject destination)
    {
        // SetParent keeps the world position, so the local position becomes the offset from the
        // new anchor. That offset then shrinks to zero at 5 per second, taking about 0.2 s. At 60
        // fps that is about 0.083 per frame, or roughly 12 frames.
        gameObject.transform.SetParent(destination.transform);
        Vector3 myPos = gameObject.transform.localPosition;
        float currentPercentage = 0;
        gameObject.transform.localScale = Vector3.one;
        while (true)
        {
            currentPercentage += Time.deltaTime * 5f;
            gameObject.transform.localPosition = Vector3.Lerp(myPos, Vector3.zero, currentPercentage);
            // The yield comes before the check, so the step that reaches 1 is drawn at zero before
            // the loop ends. Position and scale are then snapped to exact values.
            yield return null;
            if (currentPercentage >= 1.0f)
            {
                break;
            }
        }
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
    }
}

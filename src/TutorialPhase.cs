/*
 * Holds one step of a screen tutorial and its click handlers, working with a TutorialUIControl
 * that owns the phase list. Init stores the controller, the spec row and the phase index, then
 * hides the phase and all its parts. After the controller fades the phase in, it calls ShowTouch,
 * which reveals the touch prompt after the spec's delay. A click hides the prompt, has the
 * controller exit this phase, and reads the spec row for this tutorial and index to run its named
 * function or move on.
 */
using UnityEngine;
using System.Collections;

public class TutorialPhase : MonoBehaviour
{
    [Header("#####  Tutorial Camera")]
    public int phaseIndex;
    public RectTransform camDestination;
    public CanvasGroup canvasGroup;
    public CanvasGroup tutorialContents;
    public GameObject vDisappearObj;
    /// <summary>
    /// playSpeed, camDepth and uiScale are read by TutorialUIControl when the phase has a
    /// camDestination.
    /// </summary>
    public float playSpeed = 2;
    public float camDepth = 1;
    public float uiScale = 1.3f;
    [Header("#####  Tutorial UI")]
    public GameObject vTouch;
    public JumpTutorialSpec mTutorialSpec;
    private TutorialUIControl mTutorialControl;

    public void Init( int pTutorialIdx, TutorialUIControl pTutorialControl, JumpTutorialSpec pTutorialSpec )
    {
        mTutorialControl = pTutorialControl;
        mTutorialSpec = pTutorialSpec;
        phaseIndex = pTutorialIdx;

        canvasGroup.alpha = 0;
        tutorialContents.alpha = 0;

        canvasGroup.gameObject.SetActive(false);
        tutorialContents.gameObject.SetActive(false);

        vTouch.SetActive(false);
        gameObject.SetActive(false);
    }

    public void ShowTouch()
    {
        StartCoroutine(_ShowTouch());


        // vDisappearObj is optional; when set, it is hidden after aDisappearAddObjDelay,
        // independent of the touch delay.
        if (null != vDisappearObj)
        {
            StartCoroutine(_DisappearAddObj());
        }
    }

    private IEnumerator _ShowTouch()
    {
        yield return new WaitForSeconds(mTutorialSpec.aTouchDelay);
        vTouch.SetActive(true);
    }

    private IEnumerator _DisappearAddObj()
    {
        yield return new WaitForSeconds(mTutorialSpec.aDisappearAddObjDelay);
        vDisappearObj.SetActive(false);
    }

    /// <summary>
    /// Either runs the row's function or plays the next phase, never both. With no row, it logs an
    /// error, and the tutorial stays on this phase with the prompt hidden.
    /// </summary>
    [ContextMenu("OnTestOnClickNextTutorial")]
    public void OnClickNextTutorial()
    {
        SoundManager.main.PlayFx(new AssetInfo("CLICK_NORM", "Sounds0"));
        vTouch.SetActive(false);
        mTutorialControl.ExitEvent(phaseIndex);
        JumpTutorialSpec lSpec = CSVTableSingleton<JumpTutorialSpecTable>.get.GetTutorial(mTutorialControl.vTutorialID, phaseIndex);
        if (null != lSpec)
        {
            if (!string.IsNullOrEmpty(lSpec.aExcuteFunction))
            {
                GameManager.main.vTutorialMgr.OnExcuteFunction(lSpec.aExcuteFunction);
            }
            else
            {
                mTutorialControl.PlayPhase(phaseIndex + 1);
            }
        }
        else
        {
            Logger.LogError("JumpTutorialSpec is NULL!");
        }
    }

    /// <summary>
    /// Unlike OnClickNextTutorial, this runs the row's function and still plays the next phase 0.5
    /// s later.
    /// </summary>
    private IEnumerator _OnClickNextTutorial()
    {
        vTouch.SetActive(false);
        mTutorialControl.ExitEvent(phaseIndex);

        JumpTutorialSpec lSpec = CSVTableSingleton<JumpTutorialSpecTable>.get.GetTutorial(mTutorialControl.vTutorialID, phaseIndex);
        if (null != lSpec && !string.IsNullOrEmpty( lSpec.aExcuteFunction ))
        {
            GameManager.main.vTutorialMgr.OnExcuteFunction( lSpec.aExcuteFunction );
        }

        yield return new WaitForSeconds(0.5f);
        mTutorialControl.PlayPhase(phaseIndex + 1);
    }

    /// <summary>
    /// Unpauses the first Stage found and exits this phase without calling PlayPhase.
    /// </summary>
    public void OnClickFirstTutorial()
    {
        SoundManager.main.PlayFx(new AssetInfo("CLICK_NORM", "Sounds0"));

        Stage lStage = FindObjectOfType<Stage>();
        if (null != lStage)
            lStage.aTutorialPause = false;

        vTouch.SetActive(false);
        mTutorialControl.ExitEvent(phaseIndex);

        JumpTutorialSpec lSpec = CSVTableSingleton<JumpTutorialSpecTable>.get.GetTutorial(mTutorialControl.vTutorialID, phaseIndex);
        if (null != lSpec && !string.IsNullOrEmpty(lSpec.aExcuteFunction))
        {
            GameManager.main.vTutorialMgr.OnExcuteFunction(lSpec.aExcuteFunction);
        }
    }

    /// <summary>
    /// pPos is a world position, and the fixed local offsets are applied after it. For example,
    /// local (100, 200) becomes (140, 80), or (140, -10) when vIsCraftAddPos is set.
    /// </summary>
    public void SetCursorTransform(Vector3 pPos)
    {
        vTouch.transform.position = pPos;

        // ##  요청 보정치
        Vector3 touchPos = vTouch.transform.localPosition;
        touchPos.x += 40;
        touchPos.y -= 120;

        if( GameManager.main.vTutorialMgr.vIsCraftAddPos )
        {
            touchPos.y -= 90;
        }

        vTouch.transform.localPosition = touchPos;
    }
}

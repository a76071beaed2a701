/*
 * Plays a tutorial built from TutorialPhase children of phaseRoot, driving their fades and an
 * optional camera zoom. Start collects the phases that have a spec row, runs row 0's
 * aExceptFunction if it is set, and plays phase 0. For a phase with a camDestination, PlayPhase
 * moves the main camera to the world point under that UI rect and scales the canvas around it,
 * then undoes both after 1.5 s before showing the UI. Phases call ExitEvent and PlayPhase(index +
 * 1), and an index past the list ends the tutorial. prePos carries the canvas position from one
 * zoom-in to the following zoom-out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class TutorialUIControl : MonoBehaviour
{
    [Header("#####  Tutorial Camera")]
    public List<TutorialPhase> phaseList;
    public CanvasGroup shadeRoot;
    public GameObject phaseRoot;
    public Camera uicam;
    public RectTransform canvasTr;
    public GameObject mainCam;
    public LayerMask raycastMask;
    public CanvasScaler canvasScaler;
    public float fadeSpeed = 100;
    private Sprite tempSprite;
    private Texture2D _screenShot;
    private Vector3 prePos;

    [Header("#####  Tutorial Base")]
    public int vTutorialID;
    public bool vIsBEScene;
    public int aNowIdx;

    void Start()
    {
        CollectPhase();
        JumpTutorialSpec lSpec = CSVTableSingleton<JumpTutorialSpecTable>.get.GetTutorial(vTutorialID, 0);
        if (null != lSpec && !string.IsNullOrEmpty(lSpec.aExceptFunction))
        {
            GameManager.main.vTutorialMgr.OnExcuteFunction(lSpec.aExceptFunction);
        }
        PlayPhase(0);
    }

    private void Init()
    {
        CollectPhase();
    }

    /// <summary>
    /// Appends without clearing the list. phaseIndex is the child index, while later lookups use it
    /// as a list position, so the two agree only when every child has a TutorialPhase and a spec
    /// row.
    /// </summary>
    private void CollectPhase()
    {
        int lCount = phaseRoot.transform.childCount;
        for (int i = 0; i < lCount; ++i)
        {
            TutorialPhase lPhase = phaseRoot.transform.GetChild(i).GetComponent<TutorialPhase>();
            if (null != lPhase)
            {
                JumpTutorialSpec lSpec = CSVTableSingleton<JumpTutorialSpecTable>.get.GetTutorial(vTutorialID, i);
                if (null != lSpec)
                {
                    lPhase.Init(i, this, lSpec);
                    phaseList.Add(lPhase);
                }
            }
        }
    }

    [ContextMenu("OnTestTutorialPlayPhase")]
    public void PlayPhase()
    {
        StartCoroutine(UiSwitch(aNowIdx, true));
    }

    [ContextMenu("OnTestTutorialPrevPhase")]
    public void PrevPhase()
    {
        aNowIdx--;
        StartCoroutine(UiSwitch(aNowIdx, true));
    }

    [ContextMenu("OnTestTutorialPostPhase")]
    public void PostPhase()
    {
        aNowIdx++;
        StartCoroutine(UiSwitch(aNowIdx, true));
    }

    /// <summary>
    /// The end check comes first, so PlayPhase(phaseList.Count) ends the tutorial instead of
    /// indexing past the list.
    /// </summary>
    public void PlayPhase(int index)
    {
        aNowIdx = index;

        if (aNowIdx >= phaseList.Count)
        {
            GameManager.main.vTutorialMgr.EndTutorial(vTutorialID);
            return;
        }

        if (null != phaseList[index].camDestination)
        {
            uicam = GameObject.Find("Camera").GetComponent<Camera>();
            mainCam = GameObject.Find("Camera_Module");
            canvasTr = GameObject.Find("TutorialRoot").GetComponent<RectTransform>();
            canvasScaler = GameObject.Find("Canvas").GetComponent<CanvasScaler>();

            Vector3 lDest = GetMainCamDestination(index);
            // Only z is offset: with the camera at z -10 and camDepth 1, the target z is -9, while
            // x and y come from the raycast.
            float lDistance = mainCam.transform.position.z + phaseList[index].camDepth;
            lDest = new Vector3(lDest.x, lDest.y, lDistance);
            StartCoroutine(DoCamMove(mainCam, lDest, phaseList[index].playSpeed));
            Vector3 lRectPos = ConvertRectToPivot(phaseList[index].camDestination);
            StartCoroutine(DoCanvasMove(canvasTr, lRectPos, phaseList[index].playSpeed, Vector3.one * phaseList[index].uiScale));

            StartCoroutine(ExitCameraZoom());
        }
        else
        {
            StartCoroutine(UiSwitch(index, true));
        }
    }

    public void PlayNextPhase()
    {
        PlayPhase(aNowIdx + 1);
    }

    private IEnumerator ExitCameraZoom()
    {
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(DoCamMove(mainCam, Vector3.zero, phaseList[aNowIdx].playSpeed));
        StartCoroutine(DoCanvasMove(canvasTr, new Vector2(0.5f, 0.5f), phaseList[aNowIdx].playSpeed, Vector3.one));
        yield return new WaitForSeconds(1.5f);

        StartCoroutine(UiSwitch(aNowIdx, true));
    }

    public void ExitEvent(int index)
    {
        if (null != phaseList[index].camDestination)
        {
            StartCoroutine(DoCamMove(mainCam, Vector3.zero, phaseList[index].playSpeed));
            StartCoroutine(DoCanvasMove(canvasTr, new Vector2(0.5f, 0.5f), phaseList[index].playSpeed, Vector3.one));
        }

        StartCoroutine(UiSwitch(index, false));
    }

    /// <summary>
    /// Fills the next phase's camDestination from an object named TargetCamera, but only when that
    /// phase has none. It has to run before that phase plays to take effect.
    /// </summary>
    public void SetNextCameraDestination()
    {
        if (phaseList[aNowIdx + 1].camDestination != null)
            return;

        GameObject camObj = GameObject.Find("TargetCamera");
        if (null != camObj)
        {
            RectTransform target = camObj.GetComponent<RectTransform>();
            if (null != target)
            {
                phaseList[aNowIdx + 1].camDestination = target;
            }
        }
    }

    /// <summary>
    /// Vector3.zero means a return home and is tweened in local space; any other target is a world
    /// position. Lerp clamps its factor, so the last frame lands exactly on the target after about
    /// 1 / speed seconds.
    /// </summary>
    private IEnumerator DoCamMove(GameObject target, Vector3 pos, float speed)
    {
        Vector3 lOrigin = Vector3.zero;
        if (pos == Vector3.zero)
        {
            lOrigin = target.transform.localPosition;
        }
        else
    {
        lOrigin = target.transform.position;
    }

    float value = 0f;
    do
    {
        yield return null;
        value += Time.deltaTime * speed;
        if (pos == Vector3.zero)
        {
            target.transform.localPosition = Vector3.Lerp(lOrigin, pos, value);
        }
        else
    {
        target.transform.position = Vector3.Lerp(lOrigin, pos, value);
    }

    if (value >= 1f)
    {
        break;
    }
} while (value < 1f);
    }

    /// <summary>
    /// A scale other than one means zoom in: the pivot moves to pos without a visual jump, and the
    /// resulting position is saved in prePos. The rect then slides to the parent origin while
    /// scaling. Scale one means zoom out: pos is ignored, the rect eases toward prePos, and its end
    /// position becomes the new prePos.
    /// </summary>
    private IEnumerator DoCanvasMove(RectTransform target, Vector2 pos, float speed, Vector3 scale)
    {
        Vector3 currentScale = target.localScale;
        Vector3 lOrigin = Vector3.zero;
        if (scale != Vector3.one)
        {
            NoneTransPivotChange(target, pos);
            lOrigin = target.localPosition;
            prePos = lOrigin;
        }
    else
    {
        lOrigin = target.localPosition;
    }

    float value = 0f;
    do
    {
        yield return null;
        value += Time.deltaTime * speed;

        if (scale != Vector3.one)
        {
            target.localPosition = Vector3.Lerp(lOrigin, Vector3.zero, value);
        }
        else
    {
        target.localPosition = Vector3.Lerp(target.localPosition, prePos, value);
    }

    target.localScale = Vector3.Lerp(currentScale, scale, value);

    if (value >= 1f)
    {
        break;
    }
} while (value < 1f);

if (scale == Vector3.one)
{
lOrigin = target.localPosition;
prePos = lOrigin;
}
}

/// <summary>
/// Example when showing, with aStartDelay 1 and aMsgDelay 0.5: canvasGroup appears at 1 s,
/// tutorialContents and ShowTouch at 1.5 s, and the touch prompt aTouchDelay after that. Hiding
/// turns off both parts.
/// </summary>
private IEnumerator UiSwitch( int index, bool onOff )
{
        float lStartDelay = phaseList[index].mTutorialSpec.aStartDelay;
        if( ! onOff )
        {
            StartCoroutine(ScreenSwitch(phaseList[index].tutorialContents, onOff));
        }

        StartCoroutine(ScreenSwitch(phaseList[index].canvasGroup, onOff, lStartDelay));

        yield return new WaitForSeconds( phaseList[index].mTutorialSpec.aMsgDelay );

        if (onOff )
        {
            StartCoroutine(ScreenSwitch( phaseList[index].tutorialContents, onOff, lStartDelay ));
        }

        if( onOff )
        {
            yield return new WaitForSeconds( lStartDelay );
            phaseList[index].ShowTouch();
        }
}

/// <summary>
/// Showing sets alpha to 1 at once, with no fade, and leaves an already active object as it is.
/// Hiding deactivates an active object immediately, while an inactive one first waits pStartDelay,
/// is switched on and is turned off again in the same frame.
/// </summary>
private IEnumerator ScreenSwitch(CanvasGroup targetCanvas, bool onOff, float pStartDelay = 0)
{
    if (false == targetCanvas.gameObject.activeSelf)
    {
        yield return new WaitForSeconds(pStartDelay);
        targetCanvas.gameObject.SetActive(true);
        targetCanvas.alpha = 1;
    }

    if ( ! onOff )
    {
        targetCanvas.gameObject.SetActive(false);
    }
    yield return null;
}

public void SetTransform(Vector3 pPos)
{
    phaseList[aNowIdx].SetCursorTransform(pPos);
}

/// <summary>
/// Changes the pivot while keeping the rect in place on screen, by moving localPosition by the
/// pivot shift times the rect size. Example: size (800, 600) and a pivot change from (0.5, 0.5) to
/// (0.75, 0.25) give ratio (-0.25, 0.25) and nextPos (-200, 150), so localPosition gains (200,
/// -150).
/// </summary>
private void NoneTransPivotChange(RectTransform rect, Vector2 pos)
{
        Vector2 dif = rect.rect.size;
        Vector2 ratio = rect.pivot - pos;

        Vector3 nextPos = new Vector3(ratio.x * dif.x, ratio.y * dif.y);

        rect.pivot = pos;

        rect.localPosition -= nextPos;
    }

    /// <summary>
    /// Treats anchoredPosition as an offset from the centre of a canvas at reference resolution and
    /// normalises it. With 1280 x 720 and (320, -180), the pivot is (960 / 1280, 180 / 720) =
    /// (0.75, 0.25).
    /// </summary>
    private Vector2 ConvertRectToPivot(RectTransform rect)
    {
        Vector2 resolut = Vector2.zero;
        float offsetX = canvasScaler.referenceResolution.x * 0.5f;
        float offsetY = canvasScaler.referenceResolution.y * 0.5f;
        offsetX += rect.anchoredPosition.x;
        offsetY += rect.anchoredPosition.y;
        offsetX /= canvasScaler.referenceResolution.x;
        offsetY /= canvasScaler.referenceResolution.y;

        resolut = new Vector2(offsetX, offsetY);

        Logger.Log("Pivot =" + resolut);
        return resolut;
    }

    /// <summary>
    /// Raycasts from uicam through the rect's screen point and keeps the x and y of the hit. With
    /// no hit it returns zero, so the camera heads to x 0, y 0.
    /// </summary>
    private Vector3 GetMainCamDestination(int index)
    {
        Vector3 resolut = Vector3.zero;
        RaycastHit hit;
        Ray ray = uicam.ScreenPointToRay(ConvertRectToScreen(phaseList[index].camDestination));
        Logger.Log(phaseList[index].camDestination.anchoredPosition);
        if (Physics.Raycast(ray, out hit))
        {
            Vector3 pos = hit.point;
            resolut = new Vector3(pos.x, hit.point.y, 0);
            Debug.DrawLine(ray.origin, resolut);
            Logger.Log(resolut);
        }
        return resolut;
    }

    /// <summary>
    /// Uses the same centre offset as ConvertRectToPivot, scaled to pixels. A 1920 x 1080 screen
    /// with a 1280 x 720 reference gives a ratio of 1.5, so (960, 540) becomes (1440, 810).
    /// </summary>
    private Vector3 ConvertRectToScreen(RectTransform rect)
    {
        Vector3 resolut = Vector3.zero;

        float ratioX = Screen.width / canvasScaler.referenceResolution.x;
        float ratioY = Screen.height / canvasScaler.referenceResolution.y;
        float offsetX = canvasScaler.referenceResolution.x * 0.5f;
        float offsetY = canvasScaler.referenceResolution.y * 0.5f;
        offsetX += rect.anchoredPosition.x;
        offsetY += rect.anchoredPosition.y;

        resolut = new Vector3(offsetX * ratioX, offsetY * ratioY, 0);

        Logger.Log("Res = " + resolut);

        return resolut;
    }

}

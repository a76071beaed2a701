/*
 * Moves one stage's UI card between a picked pose and a resting pose, based on how close its
 * transformRoot sits to world x 0. InitailizeTransform sets the pose at once. UpdateTransform
 * instead reparents the rect under bridgeRoot and sets isTrans, so that Update positions and
 * scales it every frame. Both show the stage detail only for the current stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class StageModelRoot : MonoBehaviour
{
    public int index;
    public GameObject transformRoot;
    public GameObject bridgeRoot;
    public GameObject transTarget;
    public GameObject pickedTarget;
    public RectTransform rect;
    public RectTransform pickedrect;
    public PvpLobbyStageInfo pvpLobbyStageInfo;

    private bool onOff = false;

    private Vector3 myPos = Vector3.zero;
    private Vector3 myScale = Vector3.one;
    private float lerpValue = 0.0f;

    public bool isPick;
    public bool isTrans = false;
    public bool isDev;
    /// <summary>
    /// Anchored y that InitailizeTransform gives the picked stage.
    /// </summary>
    private float pickDestination = 235.0f;

    void Start()
    {
        
    }

    public void InitailizeTransform(int currentStage)
    {
        if (pvpLobbyStageInfo != null)
        {
            pvpLobbyStageInfo.transform.localPosition = Vector3.zero;
        }

        // The current stage is raised, shown at full size with its details, and marked isPick. The
        // others sit at zero with 0.6 scale and hidden details.
        if (currentStage == index)
        {
            rect.anchoredPosition = new Vector2(0.0f, pickDestination);
            transformRoot.transform.localScale = Vector3.one;
            pvpLobbyStageInfo.aStageDetailInfo.SetActive(true);
            isPick = true;
        }
        else
        {
            rect.anchoredPosition = Vector2.zero;
            transformRoot.transform.localScale = Vector3.one * 0.6f;
            pvpLobbyStageInfo.aStageDetailInfo.SetActive(false);
        }
    }     

    void Update()
    {
        if (isDev)
        {
            Logger.Log(Mathf.Abs(transformRoot.transform.position.x) / 1.7f);
        }

        float value = 0.0f;
        float scaleValue = 0.0f;
        float lerpValue = 0.0f;

        //lerp 값 가져오기
        if (transformRoot.transform.position.x < 1.7)
        {
            if (transformRoot.transform.position.x > -1.7f)
            {
                // Within 1.7 units of x 0 the pose is blended. Example: x = 0.85 gives 0.5, so y
                // is halfway between pickedTarget and transTarget and the scale is 0.8. At or
                // beyond ±1.7, y is transTarget's and the scale is 0.6.
                lerpValue = Mathf.Abs(transformRoot.transform.position.x) / 1.7f;
                value = Mathf.Lerp(pickedTarget.transform.position.y, transTarget.transform.position.y, lerpValue);
                scaleValue = Mathf.Lerp(1, 0.6f, lerpValue);
            }
            else
            {
                value = transTarget.transform.position.y;
                scaleValue = 0.6f;
            }
        }
        else
        {
            value = transTarget.transform.position.y;
            scaleValue = 0.6f;
        }

        //값 대입
        if (isTrans == true)
        {
            // Applied only after UpdateTransform sets isTrans; x and z follow pickedTarget.
            var pos = new Vector3(pickedTarget.transform.position.x, value, pickedTarget.transform.position.z);
            rect.transform.position = pos;
            rect.transform.localScale = Vector3.one * scaleValue;
        }
    }

    #region BRIDGING
    public void UpdateTransform(int currentStage)
    {
        rect.transform.SetParent(bridgeRoot.transform);

        isTrans = true;
        lerpValue = 0.0f;
        myPos = rect.gameObject.transform.position;
        myScale = rect.transform.localScale;

        // The detail panel is shown only when index equals the current stage.
        if (currentStage == index)
        {
            onOff = true;
        }
        else
        {
            onOff = false;
        }

        pvpLobbyStageInfo.aStageDetailInfo.SetActive(onOff);
    }

    public void UpdateQuestInfo(int currentStage)
    {
        if (currentStage == index)
        {
            pvpLobbyStageInfo.ChkQuestInfo(true);
        }
        else
        {
            pvpLobbyStageInfo.ChkQuestInfo(false);
        }
    }


    /// <summary>
    /// Yields one frame at a time until the field lerpValue reaches 1 or isTrans is cleared.
    /// </summary>
    IEnumerator TransformChange()
    {
        do
        {
            yield return null;

            if (lerpValue >= 1.0f || isTrans == false)
                break;

        } while (1.0f > lerpValue);
    }
    #endregion
}

/*
 * Runs a two-step combo tutorial on screen: a gauge panel shows the current combo goal, and a
 * center panel flashes a message when a goal is reached. Awake collects each root's children as
 * message objects, hides them, and picks the starting step from the stored tutorial-clear flags,
 * then fades the gauge in. CheckCombo tracks the highest combo. Reaching 10 on step 0 or 20 on
 * step 1 stores a flag, marks the gauge inactive, fades it out and starts the center flash. After
 * step 0 the gauge switches to the next message and fades back in, while both fades share
 * vfadeSpeed and read a CanvasGroup on their root.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialMission : MonoBehaviour
{
    public enum TUTORIAL_MISSION_GAUGE_STATE
    {
        MISSION_ACTIVE,
        MISSION_INACTIVE
    }

    public enum TUTORIAL_MISSION_CENTER_STATE
    {
        NONE,
        MISSION_COMPLETE
    }

    // Gauge Mission UI
    public GameObject vMissionGaugeRoot;
    // Center Mission UI
    public GameObject vMissionCenterRoot;

    /// <summary>
    /// While MISSION_INACTIVE, CheckCombo only records the max combo; this holds during a gauge
    /// fade and after the last step.
    /// </summary>
    public TUTORIAL_MISSION_GAUGE_STATE aGaugeState;
    public TUTORIAL_MISSION_CENTER_STATE aCenterState;

    private List<GameObject> aGaugeMsgList = new List<GameObject>();
    private List<GameObject> aCenterMsgList = new List<GameObject>();
    public float vfadeSpeed = 1.5f;

    /// <summary>
    /// Highest combo seen so far. It is updated even while the gauge is inactive, so a combo
    /// reached during a fade still counts at the next call.
    /// </summary>
    private int aMaxCombo;
    /// <summary>
    /// Current step for the message lists: 0 is the 10-combo goal, 1 is the 20-combo goal, 2 means
    /// both are cleared.
    /// </summary>
    private int aGaugeIdx;
    private int aCenterIdx;

    private bool isActivateSkill;


    private void Awake()
    {
        for (int i = 0; i < vMissionGaugeRoot.transform.childCount; i++)
        {
            Transform lTrans = vMissionGaugeRoot.transform.GetChild(i);
            if( null != lTrans )
            {
                aGaugeMsgList.Add(lTrans.gameObject);
                lTrans.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < vMissionCenterRoot.transform.childCount; i++)
        {
            Transform lTrans = vMissionCenterRoot.transform.GetChild(i);
            if (null != lTrans)
            {
                aCenterMsgList.Add(lTrans.gameObject);
                lTrans.gameObject.SetActive(false);
            }
        }
        GameUserData lUserData = GameManager.main.vUserData;

        // With the 20 flag stored, both steps are done: the indices jump to 2, no gauge message is
        // activated, and the gauge never fades in.
        if ( lUserData.GetTempClearTutorialID( TUTORIAL_ID.TUTORIAL_V3_BE_MISSION_CLEAR_20) != 0)
        {
            // 여기 들어오면 모든 튜토 완료
            aGaugeState = TUTORIAL_MISSION_GAUGE_STATE.MISSION_INACTIVE;
            aCenterState = TUTORIAL_MISSION_CENTER_STATE.MISSION_COMPLETE;
            aGaugeIdx = aCenterIdx = 2;
            return;
        }


        if ( lUserData.GetTempClearTutorialID( TUTORIAL_ID.TUTORIAL_V3_BE_MISSION_CLEAR_10 ) != 0)
        {
            aGaugeIdx = 1;
            aCenterIdx = 1;
        }
        // The gauge starts transparent so _ChangeGaugeMission can raise alpha from 0 to 1, and
        // only the message matching aGaugeIdx is shown.
        vMissionGaugeRoot.GetComponent<CanvasGroup>().alpha = 0;
        for (int i = 0; i < aGaugeMsgList.Count; i++)
        {
            aGaugeMsgList[i].SetActive( aGaugeIdx == i );
        }

        StartCoroutine(_ChangeGaugeMission( true, null ));
    }



    public void CheckCombo(int pCombo)
    {
        if (aMaxCombo < pCombo)
        {
            aMaxCombo = pCombo;
        }

        if (aGaugeState == TUTORIAL_MISSION_GAUGE_STATE.MISSION_INACTIVE)
        {
            return;
        }

        // The 20 check needs step 1, so one call with combo 25 on step 0 clears only the 10 step.
        // Once _FirstGaugeAction reactivates the gauge, the kept aMaxCombo of 25 clears the 20
        // step on the next call with any combo.
        if (aMaxCombo >= 20 && aGaugeIdx == 1)
        {
            GameManager.main.vUserData.SetTempClearTutorialID(TUTORIAL_ID.TUTORIAL_V3_BE_MISSION_CLEAR_20, true);
            aGaugeState = TUTORIAL_MISSION_GAUGE_STATE.MISSION_INACTIVE;
            StartCoroutine(_ChangeGaugeMission(false, _LastGaugeAction));
            StartCoroutine(_ChangeCenterMission( 0.2f ));
            isActivateSkill = true;
        }
        else if (aMaxCombo >= 10 && aGaugeIdx == 0)
        {
            GameManager.main.vUserData.SetTempClearTutorialID(TUTORIAL_ID.TUTORIAL_V3_BE_MISSION_CLEAR_10, true);
            aGaugeState = TUTORIAL_MISSION_GAUGE_STATE.MISSION_INACTIVE;
            StartCoroutine(_ChangeGaugeMission(false, _FirstGaugeAction));

            
            StartCoroutine(_ChangeCenterMission( 0.2f ));
            isActivateSkill = true;
        }
    }

    public void SetInActiveCenter()
    {
    }

    /// <summary>
    /// Called when the gauge has faded out after step 0. It swaps to the next message, reopens
    /// combo checks and fades the gauge back in.
    /// </summary>
    private void _FirstGaugeAction()
    {
        aGaugeMsgList[aGaugeIdx].SetActive(false);
        aGaugeIdx++;
        aGaugeMsgList[aGaugeIdx].SetActive(true);
        aGaugeState = TUTORIAL_MISSION_GAUGE_STATE.MISSION_ACTIVE;

        StartCoroutine(_ChangeGaugeMission(true, null));
    }

    private void _LastGaugeAction()
    {
        if (aGaugeIdx == aGaugeMsgList.Count)
        {
            vMissionGaugeRoot.SetActive(false);
        }
    }

    private void _CheckCenterAction()
    {
        aCenterMsgList[aCenterIdx].SetActive(false);
        aCenterIdx++;
        if (aCenterIdx == aCenterMsgList.Count)
        {
            vMissionCenterRoot.SetActive(false);
            aCenterState = TUTORIAL_MISSION_CENTER_STATE.MISSION_COMPLETE;
        }
    }

    /// <summary>
    /// Alpha moves by vfadeSpeed per second, so at 1.5 a fade lasts about 0.67 s. pAction runs once
    /// after the fade, which waits at least one frame.
    /// </summary>
    private IEnumerator _ChangeGaugeMission( bool pActive, Action pAction )
    {
        float value = 0f;
        CanvasGroup targetCanvas = vMissionGaugeRoot.GetComponent<CanvasGroup>();

        do
        {
            yield return null;

            float lDelta = Time.deltaTime;
            value += lDelta * vfadeSpeed;

            if( ! pActive )
                targetCanvas.alpha = 1 - value;
            else
                targetCanvas.alpha = value;

            if (value >= 1f)
            {
                break;
            }
        } while (value < 1f);

        if (null != pAction)
            pAction();
    }

    /// <summary>
    /// After pDelay the current center message fades in, holds for 0.8 s and fades out. Then
    /// aCenterIdx advances, and once it reaches the list count the root is hidden and the state
    /// becomes MISSION_COMPLETE.
    /// </summary>
    private IEnumerator _ChangeCenterMission( float pDelay )
    {
        float value = 0f;
        yield return new WaitForSeconds(pDelay);

        // aCenterIdx is read after the delay, so it points to the step that was current when the
        // delay ended.
        aCenterMsgList[aCenterIdx].SetActive(true);

        CanvasGroup targetCanvas = vMissionCenterRoot.GetComponent<CanvasGroup>();
        targetCanvas.alpha = 0;

        do
        {
            yield return null;

            float lDelta = Time.deltaTime;
            value += lDelta * vfadeSpeed;
            targetCanvas.alpha = value;
                
            if (value >= 1f)
            {
                break;
            }
        } while (value < 1f);

        yield return new WaitForSeconds(0.8f);

        value = 0f;
        do
        {
            yield return null;

            float lDelta = Time.deltaTime;
            value += lDelta * vfadeSpeed;
            targetCanvas.alpha = 1 - value;

            if (value >= 1f)
            {
                break;
            }
        } while (value < 1f);

        aCenterMsgList[aCenterIdx].SetActive(false);
        aCenterIdx++;
        if (aCenterIdx == aCenterMsgList.Count)
        {
            vMissionCenterRoot.SetActive(false);
            aCenterState = TUTORIAL_MISSION_CENTER_STATE.MISSION_COMPLETE;
        }
    }
}

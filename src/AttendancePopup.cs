/*
 * Popup that lists the attendance cells and claims the current daily reward. Init runs from Awake
 * and again after each claim. It redraws every cell, then shows either Receive or OK for the most
 * recent reward record. Clicking Receive sends the claim to the server; on success it syncs cash
 * and reward data, greys out the button and starts the cell's effect, which calls Init again.
 * Closing while Receive is visible first triggers a claim with mAutoClose set, so the later Init
 * or the failure handler finishes the close.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AttendancePopup : PopUpManagerObject
{
    /// <summary>
    /// Element i shows day i + 1, so index mDailyReward.vDayCount - 1 must exist when a claim
    /// succeeds.
    /// </summary>
    public AttendanceItem[] vArrAttendanceItems;

    public Button vButtonOK;
    public Button vButtonReceive;

    protected GameUserData.GameUserDailyReward mDailyReward;
    protected GameUserData.GameUserDailyReward mPrevDailyReward;
    /// <summary>
    /// This flag is set only in OnClickDestroy. Once set, Init and the failure handler close the
    /// popup instead of leaving it open.
    /// </summary>
    protected bool mAutoClose = false;
    
    // Use this for initialization
    protected virtual void Awake()
    {
        Init();
    }

    public override void OnClickDestroy()
    {
        // _SetRewardButton(false) disables the Button during a pending claim, which makes
        // isActiveAndEnabled false. Closing at that point therefore takes the close branch
        // directly.
        if (vButtonReceive.isActiveAndEnabled)
        {
            mAutoClose = true;
            OnClickRewardRecvButton();
        }
        else
        {
            PVPLobbyMgr lLobbyMgr = FindObjectOfType<PVPLobbyMgr>();
            if (lLobbyMgr != null)
            {
                lLobbyMgr.vContents.SetActiveAttendance(true);
            }
            
            base.OnClickDestroy();
            // After the popup is destroyed, the game alarm is unpaused and the sleep-user lobby
            // flow alarm is queued.
            GameManager.main.vGameAlarm.ExecutePause(false);
            GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_SLEEP_USER));
        }
    }

    public virtual void Init()
    {
        for (int i = 0; i < vArrAttendanceItems.Length; ++i)
        {
            vArrAttendanceItems[i].Init(i + 1);
        }

        mDailyReward = GameManager.main.vUserData.GetRecentDailyRewardData();
        if (mDailyReward != null)
        {
            mPrevDailyReward = GameManager.main.vUserData.GetDailyRewardData(mDailyReward.vDayCount - 1);
            // No previous record means a first day: Receive is shown without checking the time or
            // the received flag.
            if (mPrevDailyReward == null)
            {
                vButtonReceive.gameObject.SetActive(true);
                vButtonOK.gameObject.SetActive(false);
            }
            else
            {
                DateTime lServerTime = GameManager.main.vUserData.aServerZoneTime;
                // Example: yesterday's next check is before the server time and today is
                // unreceived, so Receive is shown. If either part fails, OK is shown instead.
                if (mPrevDailyReward.GetNextCheckTime() <= lServerTime &&
                    !mDailyReward.IsRewardRecv())
                {
                    vButtonReceive.gameObject.SetActive(true);
                    vButtonOK.gameObject.SetActive(false);
                }
                else
                {
                    vButtonReceive.gameObject.SetActive(false);
                    vButtonOK.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            vButtonReceive.gameObject.SetActive(false);
            vButtonOK.gameObject.SetActive(true);
        }

        // This restores the enabled look each time, undoing the grey state set while a claim is
        // pending.
        _SetRewardButton(true);

        // After a claim made on close, this closes again. If the updated data has hidden Receive,
        // OnClickDestroy now takes its closing branch.
        if (mAutoClose)
        {
            OnClickDestroy();
        }
    }

    public void OnClickOKButton()
    {
        OnClickDestroy();
    }

    public virtual void OnClickRewardRecvButton()
    {
        // The request carries the attendance index and the day count; an error code of 0 is
        // treated as success.
        GameManager.main.vHttpNetwork.Request_ReceiveDailyReward(
            GameManager.main.vUserData.aAttendanceIndex, mDailyReward.vDayCount,
            delegate(int pError, object pUserInfo)
            {
                if (pError == 0)
                {
                    Dictionary<string, object> lReceiveResult = (Dictionary<string, object>)pUserInfo;
                    Dictionary<string, object> lReceiveUser = (Dictionary<string, object>)lReceiveResult["user"];
				
                    // The gain is the server's diamond total minus local cash. Example: local cash
                    // is 100 and the server reports 130, so ChangeCash(30) runs and the effect
                    // gets 100 and 30.
                    int lPrevDiamond = GameManager.main.vUserData.aCash;
                    int lValue = int.Parse(lReceiveUser["diamond"].ToString());
                    GameManager.main.vUserData.ChangeCash(lValue - lPrevDiamond);
				
                    Dictionary<string, object> lReceiveRewardResult = (Dictionary<string, object>)lReceiveResult["dailyReward"];
                    GameManager.main.vUserData.UpdateDailyRewardData(lReceiveRewardResult );
                    // Receive stays disabled for the roughly 1.1 s until the effect calls Init.
                    _SetRewardButton(false);

                    // The index vDayCount - 1 matches the i + 1 numbering used in Init.
                    vArrAttendanceItems[mDailyReward.vDayCount - 1].StartCompleteEffect(this, lPrevDiamond,lValue - lPrevDiamond);
                }
                else
                {
                    Logger.Log("Request_ReceiveDailyReward failed, error: " + pError);
                    _OnReceiveFail();
                }
            }
        );
    }

    /// <summary>
    /// A refused claim closes the popup when closing was asked for, without trying the claim
    /// again; otherwise the popup is refreshed.
    /// </summary>
    protected void _OnReceiveFail()
    {
        if (mAutoClose)
        {
            vButtonReceive.gameObject.SetActive(false);
            OnClickDestroy();
        }
        else
        {
            Init();
        }
    }

    /// <summary>
    /// Toggles the Button component and recolours the label's Outline and Shadow blue or grey. A
    /// missing Text is skipped, but a label without both effects is not handled.
    /// </summary>
    protected void _SetRewardButton(bool pEnable)
    {
        vButtonReceive.enabled = pEnable;

        Text lText = vButtonReceive.gameObject.GetComponentInChildren<Text>();
        if (lText != null)
        {
            Outline lOutline = lText.GetComponent<Outline>();
            Shadow lShadow = lText.GetComponent<Shadow>();

            if (pEnable == true)
            {
                lOutline.effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_BTN_OUTLINE_BLUE);
                lShadow.effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_BTN_OUTLINE_BLUE);
            }
            else
            {
                lOutline.effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_OUTLINE_GRAY);
                lShadow.effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_OUTLINE_GRAY);
            }
        }
    }
}

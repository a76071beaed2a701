/*
 * Extended attendance popup whose cells are built at Awake from a prefab, with the count taken
 * from GetDailyRewardCount. Its Init and claim flow mirror the base popup but read the built list
 * instead of the fixed array. When closing was requested, it waits 1.5 s before closing. A failed
 * claim is logged as an error before the shared failure handler runs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AttendancePopupExtend : AttendancePopup
{
    public GameObject vItemRoot;
    public GameObject vItemPrefab;

    public List<AttendanceItemExtend> vAttendanceItemList = new List<AttendanceItemExtend>();

    // Use this for initialization
    protected override void Awake()
    {
        // Clearing first keeps only the cells created in this pass in the list.
        vAttendanceItemList.Clear();
        int lDailyRewardCount = GameManager.main.vUserData.GetDailyRewardCount();
        for (int i = 0; i < lDailyRewardCount; ++i)
        {
            GameObject lItemObj = ObjectUtil.AddChild(vItemRoot, vItemPrefab);
            // A failed creation stops the loop and returns before Init, so cells built so far stay
            // uninitialized.
            if (lItemObj == null)
            {
                Logger.LogError("AttendancePopupExtend item create FAIL!");
                return;
            }

            AttendanceItemExtend lAttendanceItem = lItemObj.GetComponent<AttendanceItemExtend>();
            // Each cell's object name gets its loop index appended.
            lAttendanceItem.gameObject.name = string.Concat("Test_", i);
            vAttendanceItemList.Add(lAttendanceItem);
        }

        Init();
    }

    public override void Init()
    {
        for (int i = 0; i < vAttendanceItemList.Count; ++i)
        {
            // As in the base popup, list index i shows day i + 1.
            vAttendanceItemList[i].Init(i + 1);
        }

        mDailyReward = GameManager.main.vUserData.GetRecentDailyRewardData();
        if (mDailyReward != null)
        {
            mPrevDailyReward = GameManager.main.vUserData.GetDailyRewardData(mDailyReward.vDayCount - 1);
            if (mPrevDailyReward == null)
            {
                vButtonReceive.gameObject.SetActive(true);
                vButtonOK.gameObject.SetActive(false);
            }
            else
            {
                DateTime lServerTime = GameManager.main.vUserData.aServerZoneTime;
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

        _SetRewardButton(true);
        
        if (mAutoClose)
        {
            // With the 1.1 s claim effect before this Init, the popup closes about 2.6 s after the
            // server replies.
            StartCoroutine(_DelayDestroyPopup());
        }
    }

    public override void OnClickRewardRecvButton()
    {
        GameManager.main.vHttpNetwork.Request_ReceiveDailyReward(
            GameManager.main.vUserData.aAttendanceIndex, mDailyReward.vDayCount,
            delegate(int pError, object pUserInfo)
            {
                if (pError == 0)
                {
                    Dictionary<string, object> lReceiveResult = (Dictionary<string, object>)pUserInfo;
                    Dictionary<string, object> lReceiveUser = (Dictionary<string, object>)lReceiveResult["user"];
				
                    int lPrevDiamond = GameManager.main.vUserData.aCash;
                    int lValue = int.Parse(lReceiveUser["diamond"].ToString());
                    GameManager.main.vUserData.ChangeCash(lValue - lPrevDiamond);
				
                    Dictionary<string, object> lReceiveRewardResult = (Dictionary<string, object>)lReceiveResult["dailyReward"];
                    GameManager.main.vUserData.UpdateDailyRewardData(lReceiveRewardResult );
                    _SetRewardButton(false);

                    // The list index vDayCount - 1 matches the i + 1 numbering used in Init.
                    vAttendanceItemList[mDailyReward.vDayCount - 1].StartCompleteEffect(this, lPrevDiamond,lValue - lPrevDiamond);
                }
                else
                {
                    Logger.LogError(string.Concat("AttendancePopupExtend receive daily reward FAIL! error:", pError));
                    _OnReceiveFail();
                }
            }
        );
    }

    /// <summary>
    /// Waits 1.5 s, then runs the normal close path.
    /// </summary>
    private IEnumerator _DelayDestroyPopup()
    {
        yield return new WaitForSeconds(1.5f);
        
        OnClickDestroy();
    }
}

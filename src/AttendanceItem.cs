/*
 * Draws one day cell of the attendance calendar. Init reads this day's reward record and the
 * previous day's record from the user data, then sets the completed overlay, the day text colour,
 * the highlight and the reward amount. A day counts as claimable now in two cases. The first is
 * when it has no previous record and is not yet received. The second is when it is the most recent
 * reward day, is unreceived, and the previous day's next-check time has reached the server zone
 * time. Days above 6 use the two last-day images instead of vSelectImg. After a claim succeeds,
 * the popup calls StartCompleteEffect, which plays a timed sequence and ends by re-initializing
 * that popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AttendanceItem : MonoBehaviour
{
    public Image vBG;
    
    public Text vDay;
    public Text vRewardValue;

    public GameObject vSelectImg;
    public GameObject vShadow;
    public GameObject vComplete;

    /// <summary>
    /// These two images take the place of vSelectImg for days whose vDayCount is above 6.
    /// </summary>
    public Image vLastUnSelect;
    public Image vLastSelect;

    /// <summary>
    /// This is a 1-based day number (the popup passes i + 1). For day 1 the previous-record lookup
    /// asks for index 0, and a null result sends the cell down the first-day branches.
    /// </summary>
    public int aIdx;
    public GameUserData.GameUserDailyReward aCurDailyRewardData;
    public GameUserData.GameUserDailyReward aPrevDailyRewardData;

    // Use this for initialization
    public virtual void Init(int pIdx)
    {
        aIdx = pIdx;

        aPrevDailyRewardData = GameManager.main.vUserData.GetDailyRewardData(aIdx - 1);
        aCurDailyRewardData = GameManager.main.vUserData.GetDailyRewardData(aIdx);
        // If the current record is missing, Init logs and returns, so the cell keeps whatever it
        // showed before.
        if (aCurDailyRewardData == null)
        {
            Logger.LogError("AttendanceItem Init() aDailyRewardData is NULL!");
            return;
        }

        // Both helpers read the two records, so they must run after the assignments above.
        _SetCompleteEffect();
        _SetDayColor();
        
        DateTime lServerTime = GameManager.main.vUserData.aServerZoneTime;
        // Days 1 to 6 toggle vSelectImg. Later days toggle the last-day image pair instead.
        if (aCurDailyRewardData.vDayCount <= 6)
        {
            if (aPrevDailyRewardData == null)
            {
                if (aCurDailyRewardData.IsRewardRecv())
                {
                    vSelectImg.gameObject.SetActive(false);
                }
                else
                {
                    vSelectImg.gameObject.SetActive(true);
                }
            }
            else if (aCurDailyRewardData.vDayCount ==
                     GameManager.main.vUserData.GetRecentDailyRewardDay() &&
                     !aCurDailyRewardData.IsRewardRecv() &&
                     aPrevDailyRewardData.GetNextCheckTime() <=
                     lServerTime)
            {
                // Example: the recent day is 3, day 3 is unreceived, and day 2's next-check time
                // is at or before server time, so day 3 is highlighted. If day 2's time is still
                // in the future, it is not.
                vSelectImg.gameObject.SetActive(true);
            }
            else
            {
                vSelectImg.gameObject.SetActive(false);
            }
        }
        else
        {
            // A last-day cell never shows the regular highlight; it swaps the selected and
            // unselected art using the same claimable test.
            vSelectImg.gameObject.SetActive(false);
            if (aCurDailyRewardData.vDayCount ==
                GameManager.main.vUserData.GetRecentDailyRewardDay() &&
                !aCurDailyRewardData.IsRewardRecv() &&
                aPrevDailyRewardData.GetNextCheckTime() <=
                lServerTime)
            {
                vLastSelect.gameObject.SetActive(true);
                vLastUnSelect.gameObject.SetActive(false);
            }
            else
            {
                vLastSelect.gameObject.SetActive(false);
                vLastUnSelect.gameObject.SetActive(true);
            }
        }

        vRewardValue.text = StringBuilderUtil.@get.GetNumberComma(aCurDailyRewardData.vReward);
    }

    /// <summary>
    /// pPrevDiamond is the balance before the claim and pValue is the gain; both are handed on
    /// unchanged to the reward effect.
    /// </summary>
    public void StartCompleteEffect(AttendancePopup pPopup, int pPrevDiamond, int pValue)
    {
        StartCoroutine(_StartCompleteEffect(pPopup, pPrevDiamond, pValue));
    }

    /// <summary>
    /// Timeline: overlay and brown text at 0 s, sound and highlight cleared at 0.1 s, reward effect
    /// at 0.8 s, popup refresh at 1.1 s.
    /// </summary>
    private System.Collections.IEnumerator _StartCompleteEffect(AttendancePopup pPopup, int pPrevDiamond, int pValue)
    {
        vShadow.SetActive(true);
        vComplete.SetActive(true);
        vDay.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_FONT_COLOR_03_BROWN);

        yield return new WaitForSeconds(0.1f);

        AssetInfo vCompleteAssetInfo = new AssetInfo("QUEST_NEXT_EFX02", "Sounds0");
        SoundManager.main.PlayFx(vCompleteAssetInfo);

        if (aCurDailyRewardData.vDayCount <= 6)
        {
            vSelectImg.gameObject.SetActive(false);
        }
        else
        {
            vLastSelect.gameObject.SetActive(false);
            vLastUnSelect.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(0.7f);

        RewardEffect.ShowRewardffect(pPrevDiamond, pValue, 1);

        yield return new WaitForSeconds(0.3f);
        // The popup's Init re-runs Init on every cell, so this cell is redrawn from the updated
        // reward data.
        pPopup.Init();
    }

    protected void _SetCompleteEffect()
    {
        // The overlay is shown only for days strictly before the recent reward day, whatever their
        // received flag. Example: with recent day 4, days 1 to 3 show it and day 4 does not.
        bool lIsShow = aCurDailyRewardData.vDayCount < GameManager.main.vUserData.GetRecentDailyRewardDay();
        
        vComplete.SetActive(lIsShow);
        vShadow.SetActive(lIsShow);

        Animator lAnim = vComplete.GetComponent<Animator>();
        if (lAnim != null)
        {
            if (lIsShow)
            {
                // The Animator is switched off only when the overlay is shown here. Nothing in
                // this method switches it back on.
                lAnim.enabled = false;
            }
        }

        Image lImage = vComplete.GetComponentInChildren<Image>();
        if (lImage != null)
        {
            Color lColor = lImage.color;
            // GetComponentInChildren also checks vComplete itself, so the first Image found there
            // is set to half alpha.
            lColor.a = 0.5f;
            lImage.color = lColor;
        }
    }

    private void _SetDayColor()
    {
        // A first day is white while unclaimed and brown once received.
        if (aPrevDailyRewardData == null)
        {
            if (!aCurDailyRewardData.IsRewardRecv())
            {
                vDay.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_WHITE);
            }
            else
            {
                vDay.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_FONT_COLOR_03_BROWN);
            }

            return;
        }        
        
        DateTime lServerTime = GameManager.main.vUserData.aServerZoneTime;
        // This is the same claimable test as the highlight in Init: claimable today is white,
        // anything else is brown.
        if (aCurDailyRewardData.vDayCount ==
            GameManager.main.vUserData.GetRecentDailyRewardDay() &&
            !aCurDailyRewardData.IsRewardRecv() &&
            aPrevDailyRewardData.GetNextCheckTime() <=
            lServerTime)
        {
            vDay.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_WHITE);
        }
        else
        {
            vDay.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_FONT_COLOR_03_BROWN);
        }
    }
}

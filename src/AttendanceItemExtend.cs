/*
 * Day cell for the extended popup, whose number of days comes from the data. Init repeats the base
 * record lookups but styles the cell by the record's highlight type: that value picks the
 * background sprite, which of three icons to show and the day text colour. The reward type picks
 * diamond or gold art. Unlike the base cell, every day uses vSelectImg, with no special case for
 * late days. Its own StartCompleteEffect takes the extended popup and calls back into it when
 * done.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AttendanceItemExtend : AttendanceItem
{
    /// <summary>
    /// This array is indexed by vHighlightType, so it needs an entry for every value the data can
    /// hold.
    /// </summary>
    public Sprite[] vArrBGImages;

    /// <summary>
    /// Each icon array needs at least three entries, because Init touches indices 0 to 2 and then
    /// lights one by highlight type.
    /// </summary>
    public GameObject[] vRewardIconDiamondObj;
    public GameObject[] vRewardIconGoldObj;

    /// <summary>
    /// These values are compared directly with vHighlightType; NORMAL falls into the final else
    /// branch below.
    /// </summary>
    public enum ATTENDANCE_REWARD_TYPE
    {
        NORMAL = 0,
        MIDDLE = 1,
        LAST = 2,
    }

    // Use this for initialization
    public override void Init(int pIdx)
    {
        // All icons are cleared first because Init runs again on the same cell after each claim,
        // and a stale icon would stay lit otherwise.
        for (int i = 0; i < 3; i++)
        {
            vRewardIconDiamondObj[i].SetActive(false);
            vRewardIconGoldObj[i].SetActive(false);
        }
        
        aIdx = pIdx;
        
        aPrevDailyRewardData = GameManager.main.vUserData.GetDailyRewardData(aIdx - 1);
        aCurDailyRewardData = GameManager.main.vUserData.GetDailyRewardData(aIdx);
        if (aCurDailyRewardData == null)
        {
            Logger.LogError("AttendanceItem Init() aDailyRewardData is NULL!");
            return;
        }

        int lHighLightType = aCurDailyRewardData.vHighlightType;

        vBG.sprite = vArrBGImages[lHighLightType];

        // Reward type 1 selects diamond icons (and blue amount text below); any other value
        // selects gold and yellow.
        GameObject[] vDayIconObj =
            aCurDailyRewardData.vRewardType == 1
                ? vRewardIconDiamondObj
                : vRewardIconGoldObj;

        vDayIconObj[lHighLightType].SetActive(true);

        // aIdx fills the localized prefix format, so the label follows the cell's position rather
        // than the record's day count.
        vDay.text = string.Format(LocalizingTable.@get.GetLocalizingText("AttendanceDay_Prefix"), aIdx);
        
        if (lHighLightType == (int) ATTENDANCE_REWARD_TYPE.MIDDLE)
        {
            vDay.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_FONT_COLOR_08);
        }
        else if (lHighLightType == (int) ATTENDANCE_REWARD_TYPE.LAST)
        {
            vDay.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_WHITE);

            // The amount text moves down 4 units from its current local position.
            Vector3 lLocalSize = vRewardValue.transform.localPosition;
            lLocalSize.y += -4f;
            vRewardValue.transform.localPosition = lLocalSize;
        }
        else
        {
            vDay.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_FONT_COLOR_03_BROWN);
        }

        DateTime lServerTime = GameManager.main.vUserData.aServerZoneTime;
        // This is the same claimable test as the base cell, applied to every day count.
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
            vSelectImg.gameObject.SetActive(true);
        }
        else
        {
            vSelectImg.gameObject.SetActive(false);
        }

        vRewardValue.text = StringBuilderUtil.@get.GetNumberComma(aCurDailyRewardData.vReward);
        vRewardValue.color = aCurDailyRewardData.vRewardType == 1
            ? Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_COIN_BLUE)
            : Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_COIN_YELLOW);
        
        
        // Only the overlay helper runs here. The day colour chosen above by highlight type stays,
        // because _SetDayColor is not called.
        _SetCompleteEffect();
    }

    public void StartCompleteEffect(AttendancePopupExtend pPopup, int pPrevDiamond, int pValue)
    {
        StartCoroutine(_StartCompleteEffect(pPopup, pPrevDiamond, pValue));
    }

    /// <summary>
    /// Same 1.1 s timeline as the base cell, but it only hides vSelectImg.
    /// </summary>
    private System.Collections.IEnumerator _StartCompleteEffect(AttendancePopupExtend pPopup, int pPrevDiamond, int pValue)
    {
        vShadow.SetActive(true);
        vComplete.SetActive(true);
        vDay.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_FONT_COLOR_03_BROWN);

        yield return new WaitForSeconds(0.1f);

        AssetInfo vCompleteAssetInfo = new AssetInfo("QUEST_NEXT_EFX02", "Sounds0");
        SoundManager.main.PlayFx(vCompleteAssetInfo);

        vSelectImg.gameObject.SetActive(false);
        
        yield return new WaitForSeconds(0.7f);

        RewardEffect.ShowRewardffect(pPrevDiamond, pValue, 1);

        yield return new WaitForSeconds(0.3f);
        pPopup.Init();
    }
}

/*
 * Fills a quest panel from a quest spec and the player's matching quest record, and plays a
 * completion effect that ends in a one-shot callback. Init reads the title and description keys
 * from the quest table and takes description, progress text and slider value from static
 * GameUserQuest helpers; optional widgets are skipped when unassigned. StartQuestCompleteEffect
 * starts the StartCompleteEffect coroutine, which swaps the slide effect objects, shows the
 * complete effect, waits fTestTime seconds, then calls and clears aEffectEndDelegate. Subclasses
 * may override Init and both effect methods.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;


/***
 * @brief 퀘스트 기본 UI
 */
public class QuestBaseUI : MonoBehaviour
{
    [Header("#####  Base Inspector")]
    public Image vBG;
    public Text vTitle;
    public Image vRewardIcon;
    public Image vRewardOutline;
    public Image vRewardBG;
    public Text vRewardValue;
    public Text vContentsText;
    public Text vProgressText;
    public Slider vProgressSlider;
    public GameObject vCompleteEffect;

    public GameObject vButtonGetReward;

    public GameObject vSlideEffectPrev;
    public GameObject vSlideEffectPost;

    /// <summary>
    /// One-shot callback run at the end of StartCompleteEffect; the caller must set it before the
    /// effect starts.
    /// </summary>
    public System.Action aEffectEndDelegate = null;

    /// <summary>
    /// Delay in seconds between showing the complete effect and running aEffectEndDelegate.
    /// </summary>
    public float fTestTime = 0.30f;


    /***
     * @brief 초기화
     * @remarks
     * 퀘스트 종류에 맞게 UI를 초기화 한다.
     */
    public virtual void Init(JumpQuestSpec pQuestSpec)
    {
        // A null spec leaves every widget unchanged; a subclass calling base.Init with null still
        // runs its own code afterward.
        if (pQuestSpec == null)
            return;

        if (vTitle != null)
            vTitle.text = LocalizingTable.get.GetLocalizingText(CSVTableSingleton<JumpQuestSpecTable>.get.GetNameLocalizingKey(pQuestSpec.aId));

        // The record is found by the spec id; without it only the title is set, and the reward and
        // progress widgets keep their old values.
        GameUserData.GameUserQuest _UserQuest = GameManager.main.vUserData.GetQuest(pQuestSpec.aId);
        if (_UserQuest == null)
        {
            Logger.LogError("GameUserQuest is NULL!");
            return;
        }

        int _CurrentCount = _UserQuest.aCurrentCount;
        int _ConditionCount = pQuestSpec.aConditionCount;

        string _Desc = LocalizingTable.get.GetLocalizingText(CSVTableSingleton<JumpQuestSpecTable>.get.GetDescLocalizingKey(pQuestSpec.aId));

        if (pQuestSpec.aType == JumpQuestSpec.QuestType.UpdateCharacter)
        {
            _CurrentCount = _UserQuest.aOptionalData;
            _ConditionCount = pQuestSpec.aConditionMins[0];
        }
        else if (pQuestSpec.aType == JumpQuestSpec.QuestType.AccumHeight)
        {
            _CurrentCount = _UserQuest.aOptionalData;
            _ConditionCount =  _UserQuest.aCompleteGoal;

            _Desc = string.Format(_Desc, _ConditionCount);
        }

        if (_CurrentCount > _ConditionCount)
            _CurrentCount = _ConditionCount;

        if (vContentsText != null)
            vContentsText.text = GameUserData.GameUserQuest.GetDescText(_UserQuest);

        if (vProgressText != null)
            vProgressText.text = GameUserData.GameUserQuest.GetProgressText(_UserQuest);

        // Uses thousands separators; diamond rewards are shown blue and every other reward type
        // yellow.
        vRewardValue.text = StringBuilderUtil.get.GetNumberComma(pQuestSpec.aRewardValue);
        vRewardValue.color = (pQuestSpec.aRewardType != GiftItem.GIFT_TYPE.DIAMOND) ? Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_COIN_YELLOW) : Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_COIN_BLUE);

        // Uses the same record as the progress text, so the slider and the text agree.
        if (vProgressSlider != null)
            vProgressSlider.value = GameUserData.GameUserQuest.GetProgressValue(_UserQuest);
    }

    public virtual void StartQuestCompleteEffect(int pDiamondValue = 0)
    {
        StartCoroutine(StartCompleteEffect());
    }

    public virtual System.Collections.IEnumerator StartCompleteEffect()
    {
        // The "prev" slide object is hidden before the "post" one is shown, so both are never
        // visible together.
        vSlideEffectPrev.SetActive(false);
        vSlideEffectPost.SetActive(true);
        vCompleteEffect.SetActive(true);

        yield return new WaitForSeconds(fTestTime);

        // The delegate is cleared after the call, so a later effect does nothing unless a new
        // callback is set.
        if(aEffectEndDelegate != null)
        {
            aEffectEndDelegate();
            aEffectEndDelegate = null;
        }
    }
}

/*
 * Shows a tooltip for one daily quest round: it moves to a preset anchor, shows the quest
 * description with its target and unit, and shows the reward amount with a gold or diamond icon
 * and color. The daily quest list is cached in Start and fetched again when empty; the same index
 * picks both the quest and the anchor. The last entry shows only its description.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuestToolTip : MonoBehaviour
{
    public Sprite iconGold;
    public Sprite iconDia;

    public Color colorGold;
    public Color colorDia;

    public HorizontalLayoutGroup layoutGroup;
    public Text questInfo;
    public Text textReward;
    public Image rewardIcon;

    public RectTransform tooltipRoot;

    /// <summary>
    /// Indexed like lQuestList, one anchor per round.
    /// </summary>
    public List<RectTransform> toolTipPos;

    public List<GameUserData.GameUserQuest> lQuestList = null;

    public void Start()
    {
        lQuestList = GameManager.main.vUserData.GetQuests(JumpQuestSpec.QuestCategory.Daily);
    }

    public void OpenTooltip(int index)
    {
        // Covers the list being empty when Start ran.
        if(lQuestList.Count <= 0)
        {
            lQuestList = GameManager.main.vUserData.GetQuests(JumpQuestSpec.QuestCategory.Daily);
        }


        tooltipRoot.anchoredPosition = toolTipPos[index].anchoredPosition;

        // Hidden while its contents change, then shown again below.
        tooltipRoot.gameObject.SetActive(false);

        JumpQuestSpec spec = CSVTableSingleton<JumpQuestSpecTable>.get.GetSpec(lQuestList[index].aId);
        GameUserData.GameUserQuest userQuest = GameManager.main.vUserData.GetQuest(spec.aId);

        string totalKeyString = null;
        string totalValueString = null;
        string questInfoString = GameUserData.GameUserQuest.GetDescText(lQuestList[index]);

        // On the last entry both strings stay null and concatenate as empty, leaving only the
        // description.
        if(index != lQuestList.Count -1)
        {
            // AccumHeight uses the record's goal; other types use the spec's condition count.
            totalValueString = string.Format("<color=#FFAA71FF>{0}</color>", spec.aType == JumpQuestSpec.QuestType.AccumHeight ? userQuest.aCompleteGoal : spec.aConditionCount);
            totalKeyString = string.Format("<color=#FFAA71FF>{0}</color>",_GetUnitString(spec.aType));
        }

        questInfo.text = questInfoString + " " + totalValueString + totalKeyString;

        textReward.text = StringBuilderUtil.get.GetNumberComma(spec.aRewardValue);

        bool isDia = (spec.aRewardType == GiftItem.GIFT_TYPE.DIAMOND);

        if (isDia)
        {
            rewardIcon.sprite = iconDia;
            textReward.color = colorDia;
        }
        else
        {
            rewardIcon.sprite = iconGold;
            textReward.color = colorGold;
        }

        tooltipRoot.gameObject.SetActive(true);

        // Turned on after the text changes so the row can size itself to the new reward text.
        layoutGroup.childControlWidth = true;
        layoutGroup.enabled = true;
    }

    public void CloseTooltip()
    {
        tooltipRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same mapping as the card's unit text: a count word for wins, "M" for height.
    /// </summary>
    private string _GetUnitString(JumpQuestSpec.QuestType pType)
    {
        switch (pType)
        {
            case JumpQuestSpec.QuestType.Win:
            case JumpQuestSpec.QuestType.WinningStreak: return LocalizingTable.get.GetLocalizingText("Daily_Quest_Count");
            case JumpQuestSpec.QuestType.AccumHeight: return "M";
        }

        Logger.LogError("_GetUnitString Unknown Type!");

        return string.Empty;
    }
}

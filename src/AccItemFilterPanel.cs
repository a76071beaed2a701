/*
 * Filter popup for the craft panel with five dropdowns: character, part, effect, grade and
 * condition. Index 0 in each one means no filter. Show fills the dropdowns once, copies the craft
 * panel's current filter into them and then appears. OK sends the selection back through
 * OnFilterChanged, converting the grade and condition indexes on the way. The part and effect
 * dropdowns are kept consistent: effects below sRingEffectIndex belong to necklaces and the rest
 * to rings, so changing one of them may reset or switch the other.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AccItemFilterPanel : PopUpManagerObject
{
    /// <summary>
    /// First effect index that belongs to rings. Non-zero indexes below it are necklace effects.
    /// </summary>
    private static int sRingEffectIndex = 6;
    private static int sMaxConditionFilterCnt = 4;
    /// <summary>
    /// Maps the condition dropdown index to a condition type. Index 0 ("all") sends Num, and
    /// indexes 1 to 4 send Height, ComboCount, NormalJumpCount and None.
    /// </summary>
    private static JumpAccOptionCondition.ConditionType[] sConditionTypeFromFilter = new JumpAccOptionCondition.ConditionType[] { JumpAccOptionCondition.ConditionType.Num, JumpAccOptionCondition.ConditionType.Height, JumpAccOptionCondition.ConditionType.ComboCount, JumpAccOptionCondition.ConditionType.NormalJumpCount, JumpAccOptionCondition.ConditionType.None };
    /// <summary>
    /// Caption colors: the first is for index 0, the second for any other selection.
    /// </summary>
    private static Color32[] sDropdownColors = new Color32[] { new Color32(0xFF, 0xF8, 0xF1, 0xFF), new Color32(0xFF, 0xAA, 0x71, 0xFF) };

    public AccCraftContentPanel vCraftContentPanel;
	public Dropdown vDropDownCharacter;
	public Dropdown vDropDownParts;
	public Dropdown vDropDownEffects;
    public Dropdown vDropDownGrade;
    public Dropdown vDropDownConditions;
    
	private bool mInitialized;

	public static void UpdateDropdown(Dropdown pDropdown, List<string> pItems, int pSelectedItemIndex)
    {
		pDropdown.options.Clear ();
        
		for (int i = 0; i < pItems.Count; i++) 
        {
            pDropdown.options.Add(new Dropdown.OptionData(pItems[i]));
		}

        pDropdown.value = pSelectedItemIndex;
        pDropdown.RefreshShownValue();

        Vector2 vec = pDropdown.template.sizeDelta;
        // The template height is 54 per option; for example, 5 options give 270.
        vec.y = pDropdown.options.Count * 54;
        pDropdown.template.sizeDelta = vec;
    }

    public static void UpdateDropdownColor(Dropdown pDropdown)
    {
        pDropdown.captionText.color = pDropdown.value != 0 ? sDropdownColors[1] : sDropdownColors[0];
    }

    public static List<string> GetLocalizingAllCharacterNames()
    {
        List<string> list = new List<string>();
        list.Add(LocalizingTable.@get.GetLocalizingText("AccDropdown_AllCharacter"));

        // After the "all" entry at index 0, entry i+1 holds charSpecs[i], following the table's
        // order.
        JumpCharacterSpec[] charSpecs = JumpCharacterSpecTable.@get.aSpecs;
        for (int i = 0; i < charSpecs.Length; i ++) {
            list.Add(LocalizingTable.@get.GetLocalizingText(charSpecs[i].aBaseCostumeSpec.aLabelKey));
        }

        return list;
    }

    public static List<string> GetLocalizingAllParts()
    {
        List<string> list = new List<string>();
        list.Add(LocalizingTable.@get.GetLocalizingText("AccDropdown_AllParts"));

        // Index 1 is necklace and index 2 is ring. The part and effect sync handlers rely on this
        // order.
        list.Add(LocalizingTable.@get.GetLocalizingText(JumpAccSpec.GetPartsLocalizingKey(JumpAccSpec.Parts.Necklace)));
        list.Add(LocalizingTable.@get.GetLocalizingText(JumpAccSpec.GetPartsLocalizingKey(JumpAccSpec.Parts.Ring)));

        return list;
    }

    public static List<string> GetLocalizingAllConditions()
    {
        List<string> list = new List<string>();
        list.Add(LocalizingTable.@get.GetLocalizingText("AccDropdown_AllCondition"));

        // Adds Condition_1 to Condition_4, giving 5 entries to match sConditionTypeFromFilter.
        for (int i = 1, iMax = sMaxConditionFilterCnt; i <= iMax; i++)
        {
            list.Add(LocalizingTable.@get.GetLocalizingText("AccDropdown_Condition_" + i));
        }

        return list;
    }

    public static List<string> GetLocalizingAllEffects(JumpAccSpec.Parts pParts)
    {
        List<string> list = new List<string>();
        list.Add(LocalizingTable.@get.GetLocalizingText("AccDropdown_AllEffect"));

        // Labels run from 1 to aMaxEffectFilter, so a list index equals its effect number.
        for (int i = 1, iMax = CSVTableSingleton<JumpAccSpecTable>.@get.aMaxEffectFilter; i <= iMax; i++)
        {
            string label = LocalizingTable.@get.GetLocalizingText("AccDropdown_Effect_" + i);

            // Effects that belong to the other part are greyed with a rich-text color tag but stay
            // selectable. For Ring, effects 1 to 5 are grey; for Parts.None, no effect is grey.
            if (pParts == JumpAccSpec.Parts.Necklace && i >= sRingEffectIndex || pParts == JumpAccSpec.Parts.Ring && i < sRingEffectIndex)
            {
                list.Add(string.Format("<color=#6B6B6BFF>{0}</color>", label));
            }
            else
            {
                list.Add(label);
            }
        }

        return list;
    }

    public List<string> GetLocalizingAllGrades()
    {
        List<string> list = new List<string>();
        list.Add(LocalizingTable.@get.GetLocalizingText("AccDropdown_AllGrade"));

        // Grades are listed from Grade_4 down to Grade_0, so index 1 is Grade_4 and index 5 is
        // Grade_0.
        for (JumpAccSpec.Grade pGrade = JumpAccSpec.Grade.Grade_4; (int)pGrade >= (int)JumpAccSpec.Grade.Grade_0; pGrade--)
        {
            list.Add(JumpAccSpec.GetGradeBraceString(pGrade));
        }

        return list;
    }

    public override void OnClickDestroy()
    {
        gameObject.SetActive(false);
    }

    public void OnClickReset()
    {
		vDropDownCharacter.value = 0;
        vDropDownParts.value = 0;
        vDropDownGrade.value = 0;
        vDropDownEffects.value = 0;
        vDropDownConditions.value = 0;
    }

    public void OnClickOK()
    {
        // Grade index 0 sends Grade.Num, meaning no filter. Any other index becomes Num minus that
        // index, which is the inverse of the conversion in Show.
        vCraftContentPanel.OnFilterChanged(vDropDownCharacter.value, vDropDownParts.value, vDropDownGrade.value != 0 ? (JumpAccSpec.Grade)(JumpAccSpec.Grade.Num - vDropDownGrade.value) : JumpAccSpec.Grade.Num, vDropDownEffects.value, sConditionTypeFromFilter[vDropDownConditions.value]);

		OnClickDestroy();
	}

	public void Show()
	{
		CheckInitialized();

		// Character and part are copied from the craft panel's own dropdowns; effect, grade and
		// condition come from its stored filter values.
		vDropDownCharacter.value = vCraftContentPanel.vDropDownCharacter.value;
		vDropDownParts.value = vCraftContentPanel.vDropDownParts.value;
        vDropDownEffects.value = vCraftContentPanel.aFilterEffect;
        // Grade.Num maps to index 0; any other grade maps to Num minus the grade.
        vDropDownGrade.value = vCraftContentPanel.aFilterGrade != JumpAccSpec.Grade.Num ? (int)(JumpAccSpec.Grade.Num - vCraftContentPanel.aFilterGrade) : 0;

        // If the craft panel's condition is not in the table, the condition dropdown keeps its
        // previous value.
        for (int i = 0; i < sConditionTypeFromFilter.Length; i++)
        {
            if (sConditionTypeFromFilter[i] == vCraftContentPanel.aFilterCondition)
            {
                vDropDownConditions.value = i;
                break;
            }
        }

        gameObject.SetActive(true);
    }

    private void CheckInitialized()
	{
		// Options and listeners are built only once, so listeners are never added twice.
		if (mInitialized)
			return;
		mInitialized = true;
		
        UpdateDropdown(vDropDownCharacter, GetLocalizingAllCharacterNames(), 0);
        UpdateDropdown(vDropDownParts, GetLocalizingAllParts(), 0);
        UpdateDropdown(vDropDownGrade, GetLocalizingAllGrades(), 0);
        // Starts with Parts.None, so no effect is greyed at first.
        UpdateDropdown(vDropDownEffects, GetLocalizingAllEffects(JumpAccSpec.Parts.None), 0);
        UpdateDropdown(vDropDownConditions, GetLocalizingAllConditions(), 0);

        // The grade dropdown gets no listener.
        vDropDownCharacter.onValueChanged.AddListener(OnDropdownValueChanged);
        vDropDownParts.onValueChanged.AddListener(OnDropdownPartsValueChanged);
        vDropDownEffects.onValueChanged.AddListener(OnDropdownEffectValueChanged);
        vDropDownConditions.onValueChanged.AddListener(OnDropdownValueChanged);
    }

    /// <summary>
    /// Ignores which dropdown changed and recolors both the character and condition captions.
    /// </summary>
    private void OnDropdownValueChanged(int i)
    {
        UpdateDropdownColor(vDropDownCharacter);
        UpdateDropdownColor(vDropDownConditions);
    }

    private void OnDropdownPartsValueChanged(int i)
    {
        // 부위 변경시 다른 부위로 옮겨질 수 있는 효과인 경우에는 효과를 초기화 한다.
        if (vDropDownEffects.value != 0)
        {
            // Resets the effect when it belongs to the other part or when the part filter is
            // cleared. For example, part 2 (ring) with effect 3 resets the effect to 0.
            if (vDropDownParts.value == 1 && vDropDownEffects.value >= sRingEffectIndex ||
                vDropDownParts.value == 2 && vDropDownEffects.value < sRingEffectIndex ||
                vDropDownParts.value == 0)
            {
                vDropDownEffects.value = 0;
            }
        }
			
		// 부위에 따른 효과를 갱신한다.
		UpdateDropdown(vDropDownEffects, GetLocalizingAllEffects ((JumpAccSpec.Parts)vDropDownParts.value), vDropDownEffects.value);

        UpdateDropdownColor(vDropDownParts);
        UpdateDropdownColor(vDropDownEffects);
    }

    private void OnDropdownEffectValueChanged(int i)
    {
        // 부위 변경시 다른 부위로 옮겨질 수 있는 효과인 경우에는 해당 부위로 변경한다.
        if (vDropDownEffects.value != 0)
        {
            // Changing the part value fires its listener, which rebuilds the effect list. The
            // effect now matches the part, so it is kept. For example, part 1 with effect 7
            // switches the part to 2.
            if (vDropDownParts.value == 1 && vDropDownEffects.value >= sRingEffectIndex)
            {
                vDropDownParts.value = 2;
                return;
            }
            else if (vDropDownParts.value == 2 && vDropDownEffects.value < sRingEffectIndex)
            {
                vDropDownParts.value = 1;
                return;
            }
            else if (vDropDownParts.value == 0)
            {
                // With no part chosen, effect 6 or above picks ring (2) and any lower effect picks
                // necklace (1).
                vDropDownParts.value = vDropDownEffects.value >= sRingEffectIndex ? 2 : 1;
                return;
            }
        }

        // When no switch is needed, calls the part handler directly to refresh greying and colors.
        OnDropdownPartsValueChanged(i);
    }
} // end class AccItemFilterPanel

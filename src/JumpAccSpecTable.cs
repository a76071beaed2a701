/*
 * Loads the accessory CSV into a dictionary keyed by ID, and GetSpec returns null for unknown IDs.
 * _LoadSpec extracts part, grade and character from the decimal digits of each row's ID. The
 * remaining columns fill the upgrade level, work category, up to two conditions and two effects,
 * and the point values. aMaxEffectFilter keeps the largest Dropdown_Effect value seen across all
 * rows.
 */
using System.Collections.Generic;

public class JumpAccSpecTable : CSVTableSingleton<JumpAccSpecTable>
{
	public static readonly string cCSVTablePath = "AccessoryCSV";

	private static readonly string cID = "ID";

	private static readonly string cStringID = "String_ID";

	private static readonly string cIconImage = "Icon_Image";

	private static readonly string cUpgrade = "Upgrade";

	private static readonly string cWorkCategory = "WorkCategory";

	private static readonly string cConditionType0 = "Condition_Type_0";

	private static readonly string cConditionValue0 = "Condition_Value_0";

	private static readonly string cConditionType1 = "Condition_Type_1";

	private static readonly string cConditionValue1 = "Condition_Value_1";

	private static readonly string cEffectType0 = "Effect_Type_0";

	private static readonly string cEffectValue0 = "Effect_Value_0";

	private static readonly string cEffectType1 = "Effect_Type_1";

	private static readonly string cEffectValue1 = "Effect_Value_1";

	private static readonly string cProbability = "Probability";

	private static readonly string cMakePoint = "Make_Point";

	private static readonly string cDismantlePoint = "Dismantle_Point";

	private static readonly string cDropdown_Effect = "Dropdown_Effect";

	public Dictionary<int, JumpAccSpec> aAccSpecDic { get; private set; }

	public int aMaxEffectFilter { get; private set; }

	public JumpAccSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		aAccSpecDic = new Dictionary<int, JumpAccSpec>();
		Load(cCSVTablePath);
	}

	public JumpAccSpec GetSpec(int pId)
	{
		if (aAccSpecDic.ContainsKey(pId))
		{
			return aAccSpecDic[pId];
		}
		return null;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpAccSpec jumpAccSpec = new JumpAccSpec();
		jumpAccSpec.aId = pCSVRow.GetIntValue(cID);
		jumpAccSpec.aStringId = pCSVRow.GetIntValue(cStringID);
		jumpAccSpec.aIconImage = pCSVRow.GetStringValue(cIconImage);
		// Trace for ID 1305012: /1000 gives 1305, and %100 gives 5, so the character number is
		// 5001. 1305/100 gives 13, so 13%10 = 3 is Grade_3 and 13/10 = 1 is Necklace. The lowest
		// three digits are not used here.
		int num = jumpAccSpec.aId / 1000;
		int num2 = num % 100;
		jumpAccSpec.aCharNumber = ConvertToCharNumber(num2);
		num /= 100;
		jumpAccSpec.aGrade = (JumpAccSpec.Grade)(num % 10);
		jumpAccSpec.aPart = (JumpAccSpec.Parts)(num / 10);
		jumpAccSpec.aUpgrade = pCSVRow.GetIntValue(cUpgrade);
		jumpAccSpec.aWorkCatetory = (JumpAccSpec.WorkCategory)pCSVRow.GetIntValue(cWorkCategory);
		// Set skips type None, so a 0 in Condition_Type_0 leaves the list empty and the row's
		// second condition becomes index 0 for the text placeholders.
		jumpAccSpec.aCondition.Set((JumpAccOptionCondition.ConditionType)pCSVRow.GetIntValue(cConditionType0), pCSVRow.GetIntValue(cConditionValue0));
		jumpAccSpec.aCondition.Set((JumpAccOptionCondition.ConditionType)pCSVRow.GetIntValue(cConditionType1), pCSVRow.GetIntValue(cConditionValue1));
		jumpAccSpec.aEffect.Set((JumpAccOptionEffect.EffectType)pCSVRow.GetIntValue(cEffectType0), pCSVRow.GetIntValue(cEffectValue0));
		jumpAccSpec.aEffect.Set((JumpAccOptionEffect.EffectType)pCSVRow.GetIntValue(cEffectType1), pCSVRow.GetIntValue(cEffectValue1));
		// The probability is stored on the condition object because CheckCondition compares
		// against it there.
		jumpAccSpec.aCondition.aProbability = pCSVRow.GetIntValue(cProbability);
		jumpAccSpec.aCraftPoint = pCSVRow.GetIntValue(cMakePoint);
		jumpAccSpec.aDismantlePoint = pCSVRow.GetIntValue(cDismantlePoint);
		jumpAccSpec.aEffectFilter = pCSVRow.GetIntValue(cDropdown_Effect);
		// A duplicate ID overwrites the earlier spec.
		aAccSpecDic[jumpAccSpec.aId] = jumpAccSpec;
		// The maximum starts from the int default of 0, so negative filter values never raise it.
		aMaxEffectFilter = UnityEngine.Mathf.Max(aMaxEffectFilter, jumpAccSpec.aEffectFilter);
	}

	public static int ConvertToCharNumber(int pIndex)
	{
		// 0 stays 0, which GetCharacterLocalizingKey treats as all characters; any other index n
		// maps to n*1000+1, for example 12 becomes 12001.
		if (pIndex == 0)
		{
			return 0;
		}
		return pIndex * 1000 + 1;
	}
}

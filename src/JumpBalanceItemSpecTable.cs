/*
 * Loads the balance item CSV and groups rows by balance number, each group a list in file order.
 * GetSpec returns a group as a new array, or logs an error and returns null for an unknown number.
 * _LoadSpec turns the cells into integer values: height and spring range are rescaled by
 * GameConfig's jump height scale, times use the milli reader and the drop chance uses the percent
 * reader. The jump boost ratio is stored as its square root times 1000.
 */
using System.Collections.Generic;

public class JumpBalanceItemSpecTable : CSVTableSingleton<JumpBalanceItemSpecTable>
{
	public static readonly string cCSVTablePath = "BalanceItemTableCSV";

	private static readonly string cBalanceNoColumnName = "밸런스";

	private static readonly string cHeightColumnName = "거리";

	private static readonly string cItemDropProbColumnName = "아이템 드랍 확률";

	private static readonly string[] cItemTypeRatioColumnNames = new string[6] { "스프링 발생 비율", "슬로우 발생 비율", "콤보 UP 발생 비율", "콤보 부스트 발생 비율", "무적 발생 비율", "점프 부스트 발생 비율" };

	private static readonly string cSpringDurationTimeColumnName = "스프링 지속 시간";

	private static readonly string cSpringChangeRangeColumnName = "스프링 변화 범위";

	private static readonly string cSlowDurationTimeColumnName = "슬로우 지속 시간";

	private static readonly string cSlowSpeedDownScaleColumnName = "슬로우 성능 ratio";

	private static readonly string cComboUpMinColumnName = "콤보 UP 수치 MIN";

	private static readonly string cComboUpMaxColumnName = "콤보 UP 수치 MAX";

	private static readonly string cComboBoostDurationTimeColumnName = "콤보 부스트 지속 시간";

	private static readonly string cComboBoostValueColumnName = "콤보 부스트 수치";

	private static readonly string cBarrierDurationTimeColumnName = "무적 지속 시간";

	private static readonly string cJumpBoostDurationTimeColumnName = "점프 부스트 지속 시간";

	private static readonly string cJumpBoostScaleColumnName = "점프 부스트 성능 ratio";

	private Dictionary<int, List<JumpBalanceItemSpec>> mSpecs = new Dictionary<int, List<JumpBalanceItemSpec>>();

	public JumpBalanceItemSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpBalanceItemSpec[] GetSpec(int pBalanceNo)
	{
		if (mSpecs.ContainsKey(pBalanceNo))
		{
			// ToArray gives a new array on each call, so callers cannot change the stored list,
			// although the spec objects themselves are shared.
			return mSpecs[pBalanceNo].ToArray();
		}
		Logger.LogError("JumpBalanceItemSpec GetSpec, Spec is null, " + pBalanceNo, false);
		return null;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpBalanceItemSpec jumpBalanceItemSpec = new JumpBalanceItemSpec();
		jumpBalanceItemSpec.aBalanceNo = pCSVRow.GetIntValue(cBalanceNoColumnName);
		// Multiplying before dividing keeps precision in integer math. For example, a milli value
		// of 2500 with a scale of 500 gives 2500*1000/500 = 5000, and any remainder is truncated.
		jumpBalanceItemSpec.aHeight = pCSVRow.GetMilliIntValue(cHeightColumnName) * 1000 / GameConfig.get.aJumpHeightScale;
		jumpBalanceItemSpec.aItemDropProb = pCSVRow.GetPercentIntValue(cItemDropProbColumnName);
		// The sum is reset before the loop. The loop bound i <= 5 covers all six ratio columns,
		// indexes 0..5, matching both six-entry arrays.
		jumpBalanceItemSpec.mItemTypeRatioSum = 0;
		for (int i = 0; i <= 5; i++)
		{
			jumpBalanceItemSpec.aItemTypeRatios[i] = pCSVRow.GetIntValue(cItemTypeRatioColumnNames[i]);
			jumpBalanceItemSpec.mItemTypeRatioSum += jumpBalanceItemSpec.aItemTypeRatios[i];
		}
		jumpBalanceItemSpec.aSpringDurationTime = pCSVRow.GetMilliIntValue(cSpringDurationTimeColumnName);
		// The spring range uses the same height rescaling as aHeight.
		jumpBalanceItemSpec.aSpringChangeRange = pCSVRow.GetMilliIntValue(cSpringChangeRangeColumnName) * 1000 / GameConfig.get.aJumpHeightScale;
		jumpBalanceItemSpec.aSlowDurationTime = pCSVRow.GetMilliIntValue(cSlowDurationTimeColumnName);
		jumpBalanceItemSpec.aSlowSpeedDownScale = pCSVRow.GetMilliIntValue(cSlowSpeedDownScaleColumnName);
		jumpBalanceItemSpec.aComboUpMin = pCSVRow.GetIntValue(cComboUpMinColumnName);
		jumpBalanceItemSpec.aComboUpMax = pCSVRow.GetIntValue(cComboUpMaxColumnName);
		jumpBalanceItemSpec.aComboBoostDurationTime = pCSVRow.GetMilliIntValue(cComboBoostDurationTimeColumnName);
		jumpBalanceItemSpec.aComboBoostValue = pCSVRow.GetIntValue(cComboBoostValueColumnName);
		jumpBalanceItemSpec.aBarrierDurationTime = pCSVRow.GetMilliIntValue(cBarrierDurationTimeColumnName);
		jumpBalanceItemSpec.aJumpBoostDurationTime = pCSVRow.GetMilliIntValue(cJumpBoostDurationTimeColumnName);
		float floatValue = pCSVRow.GetFloatValue(cJumpBoostScaleColumnName);
		// For example, a cell value of 2.25 has a square root of 1.5 and is stored as 1500; the
		// cast truncates any fraction.
		jumpBalanceItemSpec.aJumpBoostScale = (int)(UnityEngine.Mathf.Sqrt(floatValue) * 1000f);
		// The first row seen for a balance number creates its list.
		if (!mSpecs.ContainsKey(jumpBalanceItemSpec.aBalanceNo))
		{
			mSpecs[jumpBalanceItemSpec.aBalanceNo] = new List<JumpBalanceItemSpec>();
		}
		// Rows are appended in read order and never sorted, so a group's order follows the CSV,
		// not height.
		mSpecs[jumpBalanceItemSpec.aBalanceNo].Add(jumpBalanceItemSpec);
	}
}

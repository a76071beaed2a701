/*
 * Loads the free-charge config CSV through the CSVTableSingleton base into a dictionary of reward
 * specs keyed by charge type. GetSpec returns the spec for a type, or null when that type is
 * absent.
 */
using System.Collections.Generic;

public class JumpFreeChargeSpec
{
    public JumpFreeChargeSpec() { }

    public int aType { get; internal set; }
    public GiftItem.GIFT_TYPE aRewardType { get; internal set; }
    public int aRewardValue { get; internal set; }
    public int aTodayLimitCount { get; internal set; }
}

public class JumpFreeChargeSpecTable : CSVTableSingleton<JumpFreeChargeSpecTable>
{
    public static readonly string cCSVTablePath = "FreeChargeConfigTableCSV";

    public static readonly string cFreeChargeTypeColumnName = "type";
    public static readonly string cRewardTypeColumnName = "reward_type";
    public static readonly string cRewardValueColumnName = "reward_value";
    public static readonly string cTodayLimitCount = "today_limit_count";

    Dictionary<int, JumpFreeChargeSpec> mSpec = new Dictionary<int, JumpFreeChargeSpec>();

    public JumpFreeChargeSpecTable()
    {
        // The row reader is assigned before Load so it is in place when the rows are read.
        this.aCSVReaderDelegate = this._LoadSpec;

        this.Load(JumpFreeChargeSpecTable.cCSVTablePath);
    }

    public JumpFreeChargeSpec GetSpec(int pFreeChargeId)
    {
        if (mSpec.ContainsKey(pFreeChargeId) == true)
            return mSpec[pFreeChargeId];
        return null;
    }

    private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
    {
        JumpFreeChargeSpec spec = new JumpFreeChargeSpec();
        spec.aType = pCSVRow.GetIntValue(cFreeChargeTypeColumnName);
        // The integer column is cast straight to the gift type enum.
        spec.aRewardType = ((GiftItem.GIFT_TYPE)pCSVRow.GetIntValue(cRewardTypeColumnName));
        spec.aRewardValue = pCSVRow.GetIntValue(cRewardValueColumnName);
        spec.aTodayLimitCount = pCSVRow.GetIntValue(cTodayLimitCount);
        // The first row of a type wins; later rows with the same type are logged and dropped.
        if(mSpec.ContainsKey(spec.aType) == false)
        {
            mSpec[spec.aType] = spec;
        }
        else
        {
            Logger.LogError("Duplicate FreeCharge Table");
        }
    }


}

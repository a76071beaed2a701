/*
 * Loads the item CSV through the CSVTableSingleton base into a dictionary of JumpItemSpec keyed by
 * item ID. GetSpec returns the spec for an ID, or null when none was loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpItemSpec
{
    public int aId;
    public int aType;
    public int aMinValue;
    public int aMaxValue;
    public int aAccGachaId;

    public JumpItemSpec() { }
}

public class JumpItemSpecTable : CSVTableSingleton<JumpItemSpecTable>
{
    public static readonly string cCSVTablePath = "ItemCSV";

    public static readonly string cRewardIdColumnName = "ID";
    public static readonly string cRewardTypeColumnName = "Type";
    public static readonly string cRewardMinValueColumnName = "Value_Min";
    public static readonly string cRewardMaxValueColumnName = "Value_Max";
    public static readonly string cAccGachaIdColumnName = "AccGacha_ID";

    Dictionary<int, JumpItemSpec> mSpec = new Dictionary<int, JumpItemSpec>();

    public JumpItemSpecTable()
    {
        // Set before Load so that each row read is handed to _LoadSpec.
        this.aCSVReaderDelegate = this._LoadSpec;

        this.Load(JumpItemSpecTable.cCSVTablePath);
    }

    public JumpItemSpec GetSpec(int pItemID)
    {
        if(mSpec.ContainsKey(pItemID) == true)
            return mSpec[pItemID];
        return null;
    }

    private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
    {
        JumpItemSpec lSpec = new JumpItemSpec();

        lSpec.aId = pCSVRow.GetIntValue(cRewardIdColumnName);
        lSpec.aType = pCSVRow.GetIntValue(cRewardTypeColumnName);
        lSpec.aMinValue = pCSVRow.GetIntValue(cRewardMinValueColumnName);
        lSpec.aMaxValue = pCSVRow.GetIntValue(cRewardMaxValueColumnName);
        lSpec.aAccGachaId = pCSVRow.GetIntValue(cAccGachaIdColumnName);

        // Indexer assignment means a repeated ID silently replaces the earlier row's spec, unlike
        // the free-charge table, which keeps the first row.
        mSpec[lSpec.aId] = lSpec;
    }
}

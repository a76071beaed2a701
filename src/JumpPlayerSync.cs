using System;
using System.Collections.Generic;

public class JumpPlayerSync
{

   
    public bool aIsNetworkUpdating { get; private set; }
    public bool aIsBot { get; private set; }

    public OnJumpPlayerGameOverDelegate aOnJumpPlayerGameOverDelegate { get; set; }

    public List<JumpSyncEventReceive> aSyncEventReceiveList = new List<JumpSyncEventReceive>();

    public float aSyncTime { get; private set; }

    /// <summary>
    /// bot이 특정 시점에 자동으로 Record(기록 갱신)을 하도록 하기 위한 record sync time list
    /// </summary>
    public List<int> aBotJumpRecordSyncTimeList = new List<int>();



    /// <summary>
    /// Resets the local clock to zero and appends the parsed bot record times; the existing list is
    /// not cleared, so calling this twice keeps the earlier entries.
    /// </summary>
    public void InitSync(CoordXY pCoord, bool pIsNetworkUpdating, bool pIsBot, string pJumpRecord)
    {
        aSyncTime = 0.0f;
        aIsNetworkUpdating = pIsNetworkUpdating;
        aIsBot = pIsBot;

        ParseSyncEventJumpRecord(pJumpRecord);
    }

    // 쉼표로 구분된 문자열에서 int 형으로 파싱한다. (bot 전용 기록 table)
    private void ParseSyncEventJumpRecord(string pJumpRecord)
    {
        // A null or empty record string leaves the bot record list unchanged, which means no
        // scheduled records.
        if (string.IsNullOrEmpty(pJumpRecord)) return;

        string[] aStringRecordArray = pJumpRecord.Split(',');

        for (int i = 0; i < aStringRecordArray.Length; ++i)
        {
            int aIntRecord = 0;
            // Entries that fail to parse, such as blanks from ",," or a trailing comma, are
            // skipped, so "100,,250," yields [100, 250].
            if (int.TryParse(aStringRecordArray[i], out aIntRecord))
            {
                aBotJumpRecordSyncTimeList.Add(aIntRecord);
            }
        }
    }
}

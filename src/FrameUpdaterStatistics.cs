/// <summary>
/// Keeps per-frame counts of item, repeat-task and reservation-task updates in a fixed ring of 100
/// records, so memory never grows. The constructor fills every slot and calls Reset, which opens
/// frame id 0 in slot 0. The Increment methods then add to the open record until UpdateHistroy
/// closes it and opens the next id in the next slot, overwriting the record from 100 frames
/// earlier. Frame id k always lands in slot k % 100, which lets LogHistory find records by id.
/// LogHistory and LogLastHistory report only closed frames, never the one still being counted.
/// </summary>
public class FrameUpdaterStatistics
{
    public class UpdateInfo
    {
        /// <summary>
        /// Sequence number of the frame; the record's slot is this value modulo the history length.
        /// </summary>
        public int mUpdateId;
        public int mItemUpdateCount;
        public int mRepeatTaskUpdateCount;
        public int mReservationTaskUpdateCount;

        public UpdateInfo()
        {
        }

        /// <summary>
        /// Reuses the record for a new frame instead of allocating one, clearing all three
        /// counters.
        /// </summary>
        internal void Reset(int pUpdateId)
        {
            this.mUpdateId = pUpdateId;
            this.mItemUpdateCount = 0;
            this.mRepeatTaskUpdateCount = 0;
            this.mReservationTaskUpdateCount = 0;
        }

        public override string ToString()
        {
            return string.Format("UpdateInfo[{0}](ItemUpdateCount:{1} RepeatTaskUpdateCount:{2}, ReservationTaskUpdateCount:{3})", new object[]
            {
                this.mUpdateId,
                this.mItemUpdateCount,
                this.mRepeatTaskUpdateCount,
                this.mReservationTaskUpdateCount
            });
        }
    }

    public const int cHistoryLength = 100;

    private UpdateInfo[] mUpdateInfoHistory;

    private int mLastUdpateId;

    private int mHistoryIdx;

    public FrameUpdaterStatistics()
    {
        // Every slot is allocated up front so Reset and the Increment methods never meet a null
        // entry.
        this.mUpdateInfoHistory = new UpdateInfo[100];

        for (int i = 0; i < 100; i++)
        {
            this.mUpdateInfoHistory[i] = new UpdateInfo();
        }

        this.Reset();
    }

    /// <summary>
    /// Returns the internal array itself, so callers see records change and can alter them.
    /// </summary>
    public UpdateInfo[] aUpdateInfoHistory
    {
        get
        {
            return this.mUpdateInfoHistory;
        }
    }

    /// <summary>
    /// Slot of the frame currently being counted, from 0 to 99 after construction.
    /// </summary>
    public int aHistoryIdx
    {
        get
        {
            return this.mHistoryIdx;
        }
    }

    public void Reset()
    {
        // Both start at -1 so that the UpdateHistroy call below advances them to id 0 in slot 0.
        this.mLastUdpateId = -1;
        this.mHistoryIdx = -1;
        this.UpdateHistroy();
    }

    public void IncrementItemUpdateCount()
    {
        this.mUpdateInfoHistory[this.mHistoryIdx].mItemUpdateCount++;
    }

    public void IncrementRepeatTaskUpdateCount()
    {
        this.mUpdateInfoHistory[this.mHistoryIdx].mRepeatTaskUpdateCount++;
    }

    public void IncrementReservationTaskUpdateCount()
    {
        this.mUpdateInfoHistory[this.mHistoryIdx].mReservationTaskUpdateCount++;
    }

    public void UpdateHistroy()
    {
        this.mLastUdpateId++;
        // Wraps to 0 after 99, so frame id 99 is in slot 99 and frame id 100 is in slot 0.
        this.mHistoryIdx = (this.mHistoryIdx + 1) % 100;
        this.mUpdateInfoHistory[this.mHistoryIdx].Reset(this.mLastUdpateId);
    }

    public void LogHistory()
    {
        int itemTotal = 0;
        // The min and max start at the int extremes so the first record read replaces them.
        int itemMin = 2147483647;
        int itemMax = -2147483648;

        int repeatTotal = 0;
        int repeatMin = 2147483647;
        int repeatMax = -2147483648;

        int reservationTotal = 0;
        int reservationMin = 2147483647;
        int reservationMax = -2147483648;

        int count = 0;
        // Covers the last 99 closed frames; with mLastUdpateId at 150 it reads ids 51 to 149. It
        // is clamped at 0 while fewer frames exist.
        int startId = this.mLastUdpateId - 100 + 1;

        if (startId < 0)
        {
            startId = 0;
        }

        // Stops before mLastUdpateId so the open, partly counted frame is left out.
        for (int i = startId; i < this.mLastUdpateId; i++)
        {
            int historyIdx = i % 100;
            FrameUpdaterStatistics.UpdateInfo updateInfo = this.mUpdateInfoHistory[historyIdx];
            Logger.Log(updateInfo.ToString(), false);
            itemTotal += updateInfo.mItemUpdateCount;

            if (itemMin > updateInfo.mItemUpdateCount)
            {
                itemMin = updateInfo.mItemUpdateCount;
            }

            if (itemMax < updateInfo.mItemUpdateCount)
            {
                itemMax = updateInfo.mItemUpdateCount;
            }

            repeatTotal += updateInfo.mRepeatTaskUpdateCount;

            if (repeatMin > updateInfo.mRepeatTaskUpdateCount)
            {
                repeatMin = updateInfo.mRepeatTaskUpdateCount;
            }

            if (repeatMax < updateInfo.mRepeatTaskUpdateCount)
            {
                repeatMax = updateInfo.mRepeatTaskUpdateCount;
            }

            reservationTotal += updateInfo.mReservationTaskUpdateCount;

            if (reservationMin > updateInfo.mReservationTaskUpdateCount)
            {
                reservationMin = updateInfo.mReservationTaskUpdateCount;
            }

            if (reservationMax < updateInfo.mReservationTaskUpdateCount)
            {
                reservationMax = updateInfo.mReservationTaskUpdateCount;
            }

            count++;
        }

        // count is 0 just after Reset, when only the open frame exists, so this check avoids
        // dividing by zero.
        if (count > 0)
        {
            Logger.Log(string.Format("average ItemUpdateCount:{0:F1}[{1}-{2}] RepeatTaskUpdateCount:{3:F1}[{4}-{5}] ReservationTaskUpdateCount:{6:F1}[{7}-{8}]", new object[]
        {
            (float)itemTotal / (float)count,
            itemMin,
            itemMax,
            (float)repeatTotal / (float)count,
            repeatMin,
            repeatMax,
            (float)reservationTotal / (float)count,
            reservationMin,
            reservationMax,
        }), false);
        }
        else
        {
            Logger.Log("no UpdateInfo", false);
        }
    }

    public void LogLastHistory()
    {
        // Steps back one slot, wrapping from 0 to 99, to reach the last closed frame. Right after
        // Reset this is slot 99, which holds whatever it last held.
        int lastIdx = (this.mHistoryIdx - 1 + 100) % 100;
        Logger.Log(this.mUpdateInfoHistory[lastIdx].ToString(), false);
    }
}

/*
 * String keys for one day's reward entry, its received state and date, reward type and highlight.
 */
namespace GameDBColumns
{
    public class DailyRewardInfo
    {
        public const string cDAY_COUNT = "day_count";
        public const string cREWARD = "reward";
        public const string cRECEIVED = "received";
        /// <summary>
        /// Same "recv_date" value as FreeRewardInfo.cREWARD_DATE.
        /// </summary>
        public const string cRECV_DATE = "recv_date";
        public const string cREWARD_TYPE = "reward_type";
        public const string cHIGHLIGHT = "highlight";        
    }
}

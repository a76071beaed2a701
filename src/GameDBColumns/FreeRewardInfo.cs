/*
 * String keys for free gold and diamond rewards, their type, receive date, daily count, and result
 * and added values.
 */
namespace GameDBColumns
{
    public class FreeRewardInfo
    {
        public const string cID = "id";
        public const string cGOLD = "gold";
        public const string cDIAMOND = "diamond";
        public const string cREWARD_TYPE = "free_reward_type";
        public const string cREWARD_DATE = "recv_date";
        public const string cTODAY_COUNT = "today_count";
        public const string cRESULT_VALUE = "resultValue";
        public const string cADD_VALUE = "addValue";
    }
}

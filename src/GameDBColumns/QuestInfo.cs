/*
 * String keys for per-user quest progress: identity, type, group and category, current and
 * completion counts, goal, reward and optional data.
 */
namespace GameDBColumns
{
    public class QuestInfo
    {
        public const string cUSER_ID = "user_id";
        public const string cQUEST_ID = "quest_id";
        public const string cQUEST_TYPE = "quest_type";
        public const string cQUEST_GROUP = "quest_group";
        public const string cCURRENT_COUNT = "current_count";
        public const string CCOMPLETE = "complete";
        public const string cCOMPLETE_COUNT = "complete_count";
        public const string cQUEST_CATEGORY = "quest_category";
        public const string cOPTIONAL_DATA = "optional_data";
        public const string cCOMPLETE_GOAL = "complete_goal";
        /// <summary>
        /// Same "reward" value as DailyRewardInfo.cREWARD.
        /// </summary>
        public const string cREWARD = "reward";
    }
}

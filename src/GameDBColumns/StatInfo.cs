/*
 * String keys for channel stats; cREWARD holds "recv_reward", not the "reward" used elsewhere.
 */
namespace GameDBColumns
{
    public class StatInfo
    {
        public const string cCHANNEL = "channel";
        public const string cWIN = "win";
        public const string cOPEN = "open";
        public const string cREWARD = "recv_reward";
    }
}

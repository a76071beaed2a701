/*
 * String keys for a gift entry: gsn, sender nickname, message, and gift type, var and count.
 */
namespace GameDBColumns
{
    public class GiftInfo
    {
        public const string cGSN = "gsn";
        public const string cSENDER_NICKNAME = "sender_nickname";
        public const string cGIFT_MSG = "gift_msg";
        public const string cGIFT_TYPE = "gift_type";
        public const string cGIFT_VAR = "gift_var";
        public const string cGIFT_COUNT = "gift_count";
    }
}

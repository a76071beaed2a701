/*
 * String keys for a relation between an owner and a follower, their win, lose and draw counts,
 * plus relation status, platform, login date, country, nickname and profile image fields.
 */
namespace GameDBColumns
{
    public class FriendInfo
    {
        public const string cOWNER_ID = "owner_id";
        public const string cFOLLOWER_ID = "follower_id";
        /// <summary>
        /// Same "win" value as StatInfo.cWIN.
        /// </summary>
        public const string cWIN = "win";
        public const string cLOSE = "lose";
        public const string cDRAW = "draw";
        public const string cRELATION_STATUS = "relation_status";
        public const string cFOLLOWING_DATE = "following_date";
        public const string CLOGIN_DATE = "login_date";
        public const string cPLATFORM_ID = "platform_id";
        public const string cPLATFORM = "platform";
        public const string CPLATFORM_FRIEND = "platform_friend";
        public const string cCOUNTRY = "country";
        public const string cNICKNAME = "nickname";
        public const string cPROFILE_IMAGE_URL = "profile_image_url";
    }
}

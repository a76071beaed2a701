/*
 * Holds the column-name strings used as keys for user records. They are grouped as identity and
 * account, currencies and tutorial progress, match results and streaks, client and purchase flags,
 * external platform linkage, join and login timestamps, and two status flags.
 */
namespace GameDBColumns
{
    /// <summary>
    /// All members are compile-time constants, so their values are copied into callers when those
    /// are built, and changing a value needs callers rebuilt.
    /// </summary>
    public class UserInfo
    {
        public const string cGSN = "gsn";
        public const string cUDID = "udid";
        public const string cID = "id";
        public const string cNICNAME = "nickname";
        public const string cACCOUNT_TYPE = "account_type";
        public const string cCOUNTRY = "country";

        public const string cGOLD = "gold";
        public const string cDIAMOND = "diamond";
        public const string cPAY_DIAMOND = "pay_diamond";
        public const string cCRAFT_POINT = "craft_point";
        public const string cTUTORIAL_WIN_COUNT = "tutorial_win_count";

        public const string cWIN = "win";
        public const string cLOSE = "lose";
        public const string cDRAW = "draw";
        public const string cWINNING_STREAK = "winning_streak";
        public const string cLOSING_STREAK = "losing_streak";

        public const string cVERSION = "version";
        public const string cOS = "os";
        public const string cINSURANCE = "insurance";
        public const string cSTARTPACKAGE = "start_package";

        public const string cPLATFORM = "platform";
        public const string cPLATFORM_ID = "platform_id";
        public const string cPROFILE_IMAGE_URL = "profile_image_url";

        public const string cUNREGIST = "unregist";
        public const string cJOIN_DATE = "join_date";
        public const string cJOIN_DATE_LOCAL = "join_date_local";
        public const string cLOGIN_DATE = "login_date";
        public const string cLOGIN_DATE_LOCAL = "login_date_local";

        public const string cSLEEP_USER_FLAG = "sleep_user_flag";
        /// <summary>
        /// The stored key has no underscore between watch and ad, so lookups must use this constant
        /// rather than a string rebuilt from the constant's name.
        /// </summary>
        public const string cFREEBIEBOX_WATCH_AD_FLAG = "freebiebox_watchad_flag";
    }
}

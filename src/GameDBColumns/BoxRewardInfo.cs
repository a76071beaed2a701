/*
 * Names the box reward fields as string constants; the line key keeps its uppercase "ID" exactly.
 */
namespace GameDBColumns
{
    public class BoxRewardInfo
    {
        public const string cLINE_ID = "line_ID";
        public const string cLINE_IDX = "line_idx";
        public const string cRECEIVED_IDX = "received_idx";
        public const string cCOOLTIME = "box_cooltime";
        public const string cWATCH_AD_FLAG = "ad_watch_flag";
    }
}

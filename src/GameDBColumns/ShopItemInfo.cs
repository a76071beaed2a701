/*
 * String keys for a shop item row: category, type and index, time limit and expiry, sort order,
 * purchase counts and daily limit, text codes, price and discount, and two per-platform item
 * codes.
 */
namespace GameDBColumns
{
    public class ShopItemInfo
    {
        /// <summary>
        /// Same "gsn" value as CharacterInfo.cGSN and GiftInfo.cGSN.
        /// </summary>
        public const string cGSN = "gsn";
        public const string cSHOP_CATEGORY = "shop_category";
        public const string cITEM_TYPE = "item_type";
        public const string cITEM_INDEX = "item_index";
        public const string cTIME_LIMIT = "time_limit";
        public const string cEXPIRE_DATE = "expire_date";
        public const string cSORT_ORDER = "sort_order";
        public const string cBUY_COUNT = "buy_count";
        public const string cDAY_LIMIT_COUNT = "day_limit_count";
        public const string cCURRENT_BUY_COUNT = "current_buy_count";
        public const string cITEM_NAME_TEXT_CODE = "item_name_text_code";
        public const string cITEM_TEXT_SHORT_CODE = "item_text_short_code";
        public const string cITEM_TEXT_LONG_CODE = "item_text_long_code";
        public const string cITEM_KIND1_COUNT = "item_kind1_count";
        public const string cPRICE = "price";
        public const string cDISPLAY_DISCOUNT = "display_discount";
        /// <summary>
        /// The uppercase suffix is part of the value, as in "item_code_AOS".
        /// </summary>
        public const string cITEM_CODE_AOS = "item_code_AOS";
        public const string cITEM_CODE_IOS = "item_code_IOS";
    }
}

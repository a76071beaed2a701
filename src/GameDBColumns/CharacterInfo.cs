/*
 * Holds the string keys for a character record: identity, four skill and movement factors, a delay
 * factor, three accessory slots and two creation dates.
 */
namespace GameDBColumns
{
    public class CharacterInfo
    {
        public const string cGSN = "gsn";
        public const string cUSER_ID = "user_id";
        public const string cCHAR_NUMBER = "char_number";
        public const string cJUMP_FACTOR = "jump_factor";
        public const string cSPRING_FACTOR = "spring_factor";
        public const string cSKILLA_FACTOR = "skillA_factor";
        public const string cSKILLB_FACTOR = "skillB_factor";
        public const string cDELAY_FACTOR = "delay_factor";
        public const string cACC_NECKLACE = "acc_necklace";
        public const string cACC_LEFT_RING = "acc_left_ring";
        public const string cACC_RIGHT_RING = "acc_right_ring";
        /// <summary>
        /// Shares the value "create_date" with AccInfo.cCREATE_DATE, so either constant names the
        /// same key.
        /// </summary>
        public const string cCREATE_DATE = "create_date";
        public const string cCREATE_DATE_LOCAL = "create_date_local";
    }
}

/*
 * Account field names as string constants, compiled into each caller that reads them.
 */
namespace GameDBColumns
{
    public class AccInfo
    {
        public const string cACC_SN = "acc_sn";
        public const string cACC_ID = "acc_id";
        public const string cCREATE_DATE = "create_date";
        public const string cACC_LIST = "acc_list";
    }
}

/// <summary>
/// errcodes of the store purchase requests (buyDRAREBEXInApp) that the shop handles as a failed
/// purchase; they sit beside the 8xxx shop codes of GameNetworkProtocol.ERRCODE.
/// </summary>
public enum APIResponseErrorCode
{
	PURCHASE_OVER_LIMIT_COUNT = 8101,
	PURCHASE_OVER_LIMIT_COST = 8102,
	PURCHASE_OVER_LIMIT_AND_UNKNOWN_COST = 8103,
	DRAREBEX_STATUS_QUERY_TIMEOUT_ERROR = 8104,
}

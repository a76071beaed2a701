/// <summary>
/// Server errcode values; SUCCESS is GameNetworkProtocol.cERROR_SUCCESS.
/// </summary>
public enum ErrorCode
{
	SUCCESS = 0,
}

public class PlatformAccountInfoData
{
	/// <summary>
	/// Numbered as PPFAccount.ACCOUNT_TYPE: a publisher (BRIBEVEL) account is the ONLINE type that the
	/// login request sends.
	/// </summary>
	public enum ACCOUNT_TYPE
	{
		LOCAL = 0,
		GUEST,
		BRIBEVEL,
	}
}

/*
 * Records Facebook actions in PlayerPrefs as local calendar days and reports whether each daily
 * action is open again. Setters store the day from PPFUtil as a string. The checks return true
 * when nothing is stored; otherwise they parse the string and compare it with today.
 */
using UnityEngine;

public class PPFFaceBook {

	private static readonly string cFirstLogin		= "FaceBookLogin";
	private static readonly string cDailyInviteGame	= "FaceBookInviteGame";
	private static readonly string cDailyFeedShare	= "FaceBookFeedShare";
	private static readonly string cFeedShareCount  = "FaceBookFeedShareCount";
	private static readonly string cDailyRefreshToken	= "FaceBookRefreshToken";
	/// <summary>
	/// Read default that lets a missing key be told apart from a stored day.
	/// </summary>
	private static readonly string cNone				= "FaceBookNone";

	private const int cRewardFaceBookFirstLogin		= 2000;

	public PPFFaceBook() {
	}

	public void SetFirstLogin() {
		PlayerPrefs.SetString( cFirstLogin, PPFUtil.NowLocalDay.ToString() );
	}

	public void SetDailyInviteGame() {
		PlayerPrefs.SetString( cDailyInviteGame, PPFUtil.NowLocalDay.ToString() );
	}

	public void SetDailyFeedShare() {
		PlayerPrefs.SetString( cDailyFeedShare, PPFUtil.NowLocalDay.ToString() );
	}

	/// <summary>
	/// Truncates the given time to its day before storing, so it compares like the other setters'
	/// values.
	/// </summary>
	public void SetDailyFeedShare(System.DateTime pDateTime) {
		PlayerPrefs.SetString( cDailyFeedShare, PPFUtil.ConvertDay(pDateTime).ToString() );
	}

	public void SetFeedShareCount(int pCount) {
		PlayerPrefs.SetInt(cFeedShareCount, pCount);
	}

	public void SetDailyRefreshToken() {
		PlayerPrefs.SetString( cDailyRefreshToken, PPFUtil.NowLocalDay.ToString() );
	}

	public bool GetAvailableFirstLogin() {
		string lVal = PlayerPrefs.GetString( cFirstLogin, cNone );
		// Available only until SetFirstLogin is first called; the stored day is never compared.
		return lVal.Equals( cNone );
	}

	public bool GetAvailableDailyInviteGame() {
		string lVal = PlayerPrefs.GetString( cDailyInviteGame, cNone );
		if( string.Compare( lVal, cNone ) == 0 ) {
			return true;
		}

		// Parse and the writer's ToString both use the current culture; both values are at
		// midnight, so Equals compares days.
		System.DateTime lSavedLocalDateTime = System.DateTime.Parse( lVal );
		return ! PPFUtil.NowLocalDay.Equals( lSavedLocalDateTime );
	}

	public bool GetAvailableDailyFeedShare() {
		string lVal = PlayerPrefs.GetString( cDailyFeedShare, cNone );
		if( string.Compare( lVal, cNone ) == 0 ) {
			return true;
		}

		System.DateTime lSavedLocalDateTime = System.DateTime.Parse( lVal );
		return ! PPFUtil.NowLocalDay.Equals( lSavedLocalDateTime );
	}

	public System.DateTime GetFeedShareTimestamp() {
		string lVal = PlayerPrefs.GetString( cDailyFeedShare, cNone );
		if (string.Compare(lVal, cNone) == 0) {
			// No share recorded gives default(DateTime), the minimum value.
			return default(System.DateTime);
		}

		return System.DateTime.Parse(lVal);
	}

	public int GetFeedShareCount()
	{
		return PlayerPrefs.GetInt(cFeedShareCount, 0);
	}

	public int GetFeedShareReward()
	{
		int lReward = 0;
		// Count 0 pays 2000, count 1 pays 1000, and any other count, negatives included, pays 500.
		switch (GetFeedShareCount())
		{
			case 0:
				lReward = cRewardFaceBookFirstLogin;
				break;
			case 1:
				lReward = 1000;
				break;
			default:
				lReward = 500;
				break;
		}

		return lReward;
	}

	public int GetFirstLoginReward()
	{
		return cRewardFaceBookFirstLogin;
	}

	public bool GetAvailableDailyRefreshToken() {
		string lVal = PlayerPrefs.GetString( cDailyRefreshToken, cNone );
		if( string.Compare( lVal, cNone ) == 0 ) {
			return true;
		}

		System.DateTime lSavedLocalDateTime = System.DateTime.Parse( lVal );
		return ! PPFUtil.NowLocalDay.Equals( lSavedLocalDateTime );
	}
}

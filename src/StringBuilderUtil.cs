using System;
using System.Globalization;

/// <summary>
/// UI texts for numbers ("1,234", "+1,234") and remaining times ("hh:mm:ss", never below zero).
/// </summary>
public class StringBuilderUtil
{
	private static StringBuilderUtil sInstance;

	public static StringBuilderUtil @get
	{
		get
		{
			if (sInstance == null)
				sInstance = new StringBuilderUtil();
			return sInstance;
		}
	}

	public string GetNumberComma(long pValue)
	{
		return pValue.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// pSign true gives "+", false "-", before the number without its own sign.
	/// </summary>
	public string GetSignNumberComma(long pValue, bool pSign)
	{
		return (pSign ? "+" : "-") + GetNumberComma(Math.Abs(pValue));
	}

	/// <summary>
	/// pTime is a UTC time.
	/// </summary>
	public string GetRemainTimeString(DateTime pTime)
	{
		return GetRemainTimeString(pTime - DateTime.UtcNow);
	}

	/// <summary>
	/// pTime is in the server's zone, pTimeZoneOffset minutes ahead of UTC.
	/// </summary>
	public string GetRemainTimeString(long pTimeZoneOffset, DateTime pTime)
	{
		return GetRemainTimeString(pTime - DateTime.UtcNow.AddMinutes(pTimeZoneOffset));
	}

	public string GetRemainTimeString(TimeSpan pTime)
	{
		long lSec = Math.Max(0L, (long)pTime.TotalSeconds);
		return string.Format("{0:00}:{1:00}:{2:00}", lSec / 3600, lSec / 60 % 60, lSec % 60);
	}

	public string GetSecToTimeString(int pSec)
	{
		return GetRemainTimeString(TimeSpan.FromSeconds(pSec));
	}
}

/*
 * Helpers that cut a DateTime down to its date at midnight; NowLocalDay does so for the current
 * local time.
 */
using System;

public class PPFUtil
{
	public static System.DateTime NowLocalDay
	{
		get
		{
			var lNow = DateTime.UtcNow.ToLocalTime();
			return new DateTime(lNow.Year, lNow.Month, lNow.Day);
		}
	}

	public static System.DateTime ConvertDay(System.DateTime pTime)
	{
		return new DateTime(pTime.Year, pTime.Month, pTime.Day);
	}

	public PPFUtil()
	{
	}

}

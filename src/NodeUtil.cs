/*
 * Converts DateTime values to JavaScript-style millisecond counts from the Unix epoch, computed as
 * the tick difference divided by ticks per millisecond.
 */
using System;

public static class NodeUtil
{
	private static readonly long cDatetimeMinTimeTicks;

	public static long GetUtcJavaScriptMilliseconds(DateTime pDateTime)
	{
		return ( pDateTime.ToUniversalTime().Ticks - cDatetimeMinTimeTicks) / ( (long)TimeSpan.TicksPerMillisecond);
	}
	
	public static long GetLocalJavaScriptMilliseconds(DateTime pDateTime)
	{
		// Skips UTC conversion and counts wall-clock ticks as if they were UTC.
		return ( pDateTime.Ticks - cDatetimeMinTimeTicks) / ( (long)TimeSpan.TicksPerMillisecond);
	}
	
	static NodeUtil()
	{
		DateTime tDatetimeMinTimeUTC = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        cDatetimeMinTimeTicks = tDatetimeMinTimeUTC.Ticks;
	}
	
}

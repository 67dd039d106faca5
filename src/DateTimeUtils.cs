/*
 * Converts between DateTime ticks and epoch times in milliseconds counted from TICKS_AT_EPOCH,
 * with 10000 ticks of 100 ns per millisecond.
 */
using UnityEngine;
using System;

public static class DateTimeUtils
{
	public const long TICKS_AT_EPOCH = 621355968000000000L;
	public const long TICKS_PER_MILLISECOND = 10000L;
	
	public static long EpochTimeToTicks(long epochTime)
	{
		return TICKS_PER_MILLISECOND * epochTime + TICKS_AT_EPOCH;
	}
	
	public static long TicksToEpochTime(long ticks)
	{
		// Integer division truncates toward zero, so a time 5000 ticks before the epoch gives 0,
		// not -1.
		return (ticks - TICKS_AT_EPOCH) / TICKS_PER_MILLISECOND;
	}
	
	public static long ToEpochTime (this DateTime date)
	{
		return TicksToEpochTime (date.Ticks);
	}
	
	/// <summary>
	/// ToEpochTime reads Ticks as they are, ignoring Kind; this converts to UTC first.
	/// </summary>
	public static long ToUtcEpochTime (this DateTime date)
	{
		return ToEpochTime (date.ToUniversalTime ());
	}
	
	public static DateTime FromUtcEpochTime (long epochTime)
	{
		return new DateTime (EpochTimeToTicks (epochTime), DateTimeKind.Utc);
	}
}

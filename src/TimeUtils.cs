using UnityEngine;
using System;

/// <summary>
/// Dates written as comma-separated numbers ("2013,10,25,10,0,0" is year, month, day, hour,
/// minute, second), durations ("2,30" is 2 hours 30 minutes) and countdown texts.
/// </summary>
public class TimeUtils
{
	/// <summary>
	/// Pacific Standard Time, UTC - 8 hours, the clock of the store's sale and visibility windows.
	/// </summary>
	public static DateTime GetPSTDateTime()
	{
		return DateTime.UtcNow.AddHours(-8);
	}

	/// <summary>
	/// Reads year, month, day, hour, minute, second separated by split. A value with fewer than
	/// six numbers, such as "0" or an empty string, gives the default DateTime, earlier than any
	/// real time.
	/// </summary>
	public static DateTime ConvertFromStringWithSplit(string time, string split)
	{
		if (string.IsNullOrEmpty(time))
		{
			return new DateTime();
		}

		string[] parts = time.Split(new string[] { split }, StringSplitOptions.None);
		if (parts.Length < 6)
		{
			return new DateTime();
		}

		return new DateTime(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]),
			Convert.ToInt32(parts[3]), Convert.ToInt32(parts[4]), Convert.ToInt32(parts[5]));
	}

	/// <summary>
	/// The inverse of ConvertFromStringWithSplit with ",": 25 Oct 2013 10:00 gives
	/// "2013,10,25,10,0,0".
	/// </summary>
	public static string ConvertTimeDataToSplitString(DateTime time)
	{
		return time.Year + "," + time.Month + "," + time.Day + "," + time.Hour + "," + time.Minute + "," + time.Second;
	}

	/// <summary>
	/// Hours, minutes and seconds separated by commas; missing parts are 0, so "2" is two hours
	/// and "0,30" half an hour. An empty value is no time.
	/// </summary>
	public static TimeSpan GetTimeSpanFromString(string duration)
	{
		if (string.IsNullOrEmpty(duration))
		{
			return TimeSpan.Zero;
		}

		string[] parts = duration.Split(',');
		int hours = Convert.ToInt32(parts[0]);
		int minutes = parts.Length > 1 ? Convert.ToInt32(parts[1]) : 0;
		int seconds = parts.Length > 2 ? Convert.ToInt32(parts[2]) : 0;
		return new TimeSpan(hours, minutes, seconds);
	}

	/// <summary>
	/// Countdown text "hh:mm:ss" with the hours not wrapped at a day: 26 hours 5 minutes gives
	/// "26:05:00".
	/// </summary>
	public static string GetTimeString(TimeSpan span)
	{
		return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)span.TotalHours, span.Minutes, span.Seconds);
	}

	/// <summary>
	/// Time left of the double coin buff, as GetTimeString.
	/// </summary>
	public static string GetTimeStringForDoubleCoinBuff(TimeSpan span)
	{
		return GetTimeString(span);
	}

	/// <summary>
	/// The full length of a one-time offer, given as a duration string, as GetTimeString.
	/// </summary>
	public static string GetTimeStringForIapCountDown(string duration)
	{
		return GetTimeString(GetTimeSpanFromString(duration));
	}
}

using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Small helpers: saved date strings, countdown texts, string checks and component lookup.
/// </summary>
public static class GameUtil
{
	private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

	/// <summary>
	/// The form saved in PlayerPrefs; GetTime reads it back.
	/// </summary>
	public static string ConvertDateTimeString(DateTime time)
	{
		return time.ToString(DateFormat, CultureInfo.InvariantCulture);
	}

	public static DateTime GetTime(string time)
	{
		return DateTime.ParseExact(time, DateFormat, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// True when now falls on the calendar day after last, e.g. a login the day after the last one.
	/// </summary>
	public static bool isDayContonue(DateTime last, DateTime now)
	{
		return now.Date == last.Date.AddDays(1);
	}

	// Seconds as hh:mm:ss, e.g. 3725 gives 01:02:05.
	public static string ConvertToTimeStr(int seconds)
	{
		seconds = Mathf.Max(seconds, 0);
		return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
	}

	public static string ConvertToTimeStrDHM(int seconds)
	{
		seconds = Mathf.Max(seconds, 0);
		return string.Format("{0}d {1:D2}h {2:D2}m", seconds / 86400, seconds % 86400 / 3600, seconds % 3600 / 60);
	}

	public static string ConvertToTimeStrMS(int seconds)
	{
		seconds = Mathf.Max(seconds, 0);
		return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
	}

	public static bool IsNullOrEmpty(string str)
	{
		return string.IsNullOrEmpty(str);
	}

	/// <summary>
	/// The screen's resolution class by its long side: 1 up to 1080p, 2 for 2K, 3 for 4K.
	/// </summary>
	public static int GetDeviceDpi()
	{
		return Mathf.Max(1, Mathf.Max(Screen.width, Screen.height) / 1280);
	}

	/// <summary>
	/// The first T on t or one of its parents.
	/// </summary>
	public static T GetComponentInParent<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null)
			{
				return c;
			}
		}
		return null;
	}
}

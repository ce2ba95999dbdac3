using System;
using UnityEngine;

/// <summary>
/// Today's count of ads watched (reward videos and interstitials), kept in PlayerPrefs and started afresh each day.
/// </summary>
public class InterstitialController
{
	[Serializable]
	public class DayCount
	{
		public string date;
		public int rewardCount;
		public int interstitialCount;
	}

	private const string Key = "InterstitialOpData";

	public static DayCount OpData = Load();

	private static DayCount Load()
	{
		string json = PlayerPrefs.GetString(Key, string.Empty);
		DayCount data = string.IsNullOrEmpty(json) ? new DayCount() : JsonUtility.FromJson<DayCount>(json);
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if (data.date != today)
		{
			data = new DayCount();
			data.date = today;
		}
		return data;
	}

	private static void Save()
	{
		PlayerPrefs.SetString(Key, JsonUtility.ToJson(OpData));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Drops yesterday's counts once the day has changed.
	/// </summary>
	public static void ReFresh()
	{
		OpData = Load();
		Save();
	}

	public static void RewardVideoShown()
	{
		ReFresh();
		OpData.rewardCount++;
		Save();
	}
}

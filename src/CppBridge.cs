/*
 * Exposes functions of a native plugin, linked into the app under the "__Internal" name, as public
 * static C# methods for the rest of the game. Each public wrapper passes its arguments straight to
 * one extern declaration and returns that result unchanged. The wrappers do no caching, checking
 * or platform test, so a call only works where the native side supplies the matching symbol.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class CppBridge : MonoBehaviour {
	/// <summary>
	/// "__Internal" resolves the symbol from code statically linked into the app rather than from a
	/// separately loaded library, so each native function name must match its declaration here
	/// exactly.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void _GoToRate ();

	[DllImport("__Internal")]
	private static extern string GetDeviceID();

	[DllImport("__Internal")]
	private static extern string getCountry();

	[DllImport("__Internal")]
	private static extern int getTimeZone();

	[DllImport("__Internal")]
	private static extern string getIp();

	/// <summary>
	/// Declared void, so GetSignalId hands no value back to its caller.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void getSignalId();

	/// <summary>
	/// Availability arrives as an int, not a bool, and IsRewardAdAvailable passes it through
	/// unchanged for the caller to interpret.
	/// </summary>
	[DllImport("__Internal")]
	private static extern int isRewardAdAvailable();

	[DllImport("__Internal")]
	private static extern void showRewardAd();

	[DllImport("__Internal")]
	private static extern void fetchVideo();

	[DllImport("__Internal")]
	private static extern void quit();

	[DllImport("__Internal")]
	private static extern void share(string link, string title);

	[DllImport("__Internal")]
	private static extern string getDeeplinkRaceId();

	[DllImport("__Internal")]
	private static extern string getDeeplinkUserId();

	[DllImport("__Internal")]
	private static extern void resetDeeplinkData();

	public static void GoToRate()
	{
		_GoToRate ();
	}

	public static string GetUDID()
	{
		return GetDeviceID();
	}

	public static string GetCountry()
	{
		return getCountry();
	}

	public static int  GetTimeZone()
	{
		return getTimeZone();
	}

	public static string GetIP()
	{
		return getIp();
	}

	public static void GetSignalId()
	{
		getSignalId();
	}

	public static int IsRewardAdAvailable()
	{
		return isRewardAdAvailable();
	}

	public static void ShowRewardAd()
	{
		showRewardAd();
	}

	public static void FetchVideo()
	{
		fetchVideo();
	}

	public static void Quit()
	{
		quit();
	}

	public static void Share(string link, string title)
	{
		share(link, title);
	}

	public static string GetDeeplinkRaceId()
	{
		return getDeeplinkRaceId();
	}

	public static string GetDeeplinkUserId()
	{
		return getDeeplinkUserId();
	}

	public static void ResetDeeplinkData()
	{
		resetDeeplinkData();
	}
}

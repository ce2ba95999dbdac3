/// <summary>
/// Compile-time constants for the game: Android and iOS package names, switches that are all false,
/// a 1080 by 1920 design resolution, level, retry, rating and cost numbers, server and ping hosts,
/// a database hash, counts of bows, arrows and sights, minimum and maximum bounds for five stats,
/// and reclaim amounts by rarity. Because they are const, their values are compiled into each
/// caller, so an edit takes effect only after callers rebuild. DelayTime writes its ping host as
/// its own literal instead of reading PingIP, so the two must be changed together.
/// </summary>
public class ProjectConst
{
	public const string PackageName_Android = "archery.elite.shooting.free.game.android";

	public const string PackageName_IOS = "archery.elite.shooting.free.game.ios";

	public const bool IsTest = false;

	public const bool IsDebug = false;

	public const bool AutoRun = false;

	public const bool BugTargetTest = false;

	public const bool CompaTest = false;

	public const bool UpLoadErr = false;

	public const int DesignWidth = 1080;

	public const int DesignHeight = 1920;

	public const int NetRetryLimite = 2;

	public const bool QuickUnlockLevel = false;

	public const int MaxLevels = 240;

	public const int ResetCost = 100;

	public const int FirstRateLevel = 10;

	public const int RateDiff = 3;

	public const int PvpRateDiff = 5;

	public const string IP = "http://203.0.113.41/Archery/";

	public const string PingIP = "www.amazon.cn";

	public const string DBMd5 = "2da556d9c832cbe6e6f50fb1a2e152a5";

	public const int LanguageConfigVersion = 1;

	public const int GeneralBoxFrame = 0;

	public const int FestivalBoxFrame = 1;

	public const int TotalBow = 27;

	public const int TotalArrow = 18;

	public const int TotalSight = 18;

	public const float MaxDefend = 155f;

	public const float MinDefend = 0f;

	public const float MaxControl = 330f;

	public const float MinControl = 0f;

	public const float MaxPullSpeed = 290f;

	public const float MinPullSpeed = 0f;

	public const float MaxAimSpeed = 150f;

	public const float MinAimSpeed = 0f;

	public const float MaxZoom = 110f;

	public const float MinZoom = 0f;

	public const int NormalReclaim = 10;

	public const int RareReclaim = 100;

	public const int EpicReclaim = 2000;

	public const float FastUnlockFactor = 600f;

	public const string FestivalString = "newyear";

	public const string NormalString = "value";
}

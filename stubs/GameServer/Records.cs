// Stands in for the game server's database: the config tables it shares with the client (Resources/) and each player's record.
using Newtonsoft.Json.Linq;

public class Tables
{
	public readonly JArray Items, Bows, Arrows, Sights, Cash, Coin, Purchase, Match, Star;
	public readonly List<JObject> Levels = new List<JObject>();
	public readonly int[] Version;

	public Tables(string res)
	{
		var d = JObject.Parse(File.ReadAllText(Path.Combine(res, "config", "gamedata.json")));
		Items = (JArray)d["items"]; Bows = (JArray)d["bows"]; Arrows = (JArray)d["arrows"]; Sights = (JArray)d["sights"];
		Cash = (JArray)d["cash"]; Coin = (JArray)d["coin"]; Purchase = (JArray)d["purchase"]; Match = (JArray)d["match"]; Star = (JArray)d["star"];
		for (int i = 1; File.Exists(Path.Combine(res, "levels", "level_" + i + ".json")); i++)
			Levels.Add(JObject.Parse(File.ReadAllText(Path.Combine(res, "levels", "level_" + i + ".json"))));
		var pc = JObject.Parse(File.ReadAllText(Path.Combine(res, "ProjectConfig.json")));
		Version = new[] { (int)pc["Major_Version_Number"], (int)pc["Minor_Version_Number"], (int)pc["Revision_Number"] };
	}

	public static string FindResources()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "Resources", "config", "gamedata.json"))) return Path.Combine(dir.FullName, "Resources");
		throw new DirectoryNotFoundException("Resources/ not found; pass --resources PATH");
	}

	public JObject Entry(int field) => (JObject)Match.FirstOrDefault(m => (int)m["id"] == field)?["entry"];

	// Level row of an item category at level n (bows/arrows/sights table by the id's first digit).
	public JObject LevelRow(int cate, int n)
	{
		var t = cate / 100 == 1 ? Bows : cate / 100 == 2 ? Arrows : Sights;
		return (JObject)t.FirstOrDefault(r => (int)r["id"] == cate * 100 + n);
	}
}

public class Box
{
	public int Id, Quality, Field, Total, Coin;
	public double Duration;
	public DateTime? StartedAt;
	public double Left => StartedAt == null ? Duration : Math.Max(0, Duration - (DateTime.UtcNow - StartedAt.Value).TotalSeconds);
}

public class Mail
{
	public string Id, Title, Content;
	public DateTime Sent;
	public bool Read, Attached;
	public List<(int item, int count)> Rewards = new List<(int, int)>();
}

public class Player
{
	public string Id, Name = "", FacebookId = "", DeviceId = "", Conn, Country = "", Language = "";
	public long Coin = 1000;
	public int Cash = 50, Head = 1, UnlockHead = 3, Bow = 101, Arrow = 201, Sight = 301, FreeNation = 1;
	// category id -> (level, cards toward next level)
	public Dictionary<int, int[]> Items = new Dictionary<int, int[]> { [101] = new[] { 1, 1 }, [201] = new[] { 1, 1 }, [301] = new[] { 1, 1 } };
	public HashSet<string> Codes = new HashSet<string>();
	public DateTime DailyDay = DateTime.MinValue, SpinDay = DateTime.MinValue, ShareDay = DateTime.MinValue, LoginDay = DateTime.MinValue;
	public int DailyStreak = -1;
	public bool DailyClaimed, RateGot;
	public DateTime FreeCoinAt = DateTime.MinValue, VideoSpinAt = DateTime.MinValue, FreeBoxAt = DateTime.MinValue;
	public int FreeBoxCount = 1, MasterProgress, VideoBoxDay = -1;
	public int SpinSet;
	public List<(int item, int count)> Wheel, SuperWheel;
	public Dictionary<int, string> Levels = new Dictionary<int, string>();
	public Dictionary<int, HashSet<int>> StarClaimed = new Dictionary<int, HashSet<int>>();
	public Box[] Slots = new Box[4];
	public Box Unplaced;
	public int MatchField;
	public bool MatchFree;
	public int Beats;
	public int Wins, Losses, TenPoints, TwoRoundWon, WeekGold, LastWeekGold, BestShootOff = -1;
	public int ChWin, ChLose, ChDraw;
	public List<(string opp, int result, string score, DateTime time)> Challenges = new List<(string, int, string, DateTime)>();
	public List<Mail> Mails = new List<Mail>();
	public List<string> Feedback = new List<string>();
	public string DayChestItem = "";
	public int DayChestDrawn = -1, DayChestDay = -1, DayChestQuality = 1, VideoBoxItem, WheelDay = -1, Fails, WeekWins, MatchVideoCoin, Week = -1;
	public DateTime FreeMatchAt = DateTime.MinValue;
	public JObject LastMatch;

	public int DayIndex => (int)(DateTime.UtcNow.Date - DateTime.UnixEpoch).TotalDays;
}

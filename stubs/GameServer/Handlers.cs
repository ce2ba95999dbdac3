// Stands in for the game server's request handlers: one per path HttpNetWork posts, computed from the request and the player record.
using Newtonsoft.Json.Linq;
using F = System.Collections.Generic.Dictionary<string, string>;

public class Handlers
{
	internal const int Coin = 800, Cash = 900, ResetCost = 100, NationCost = 50, SuperCost = 50, ShareReward = 20, RateReward = 3000;
	static readonly int[] BoxHours = { 0, 3, 8, 12, 24 }, BoxCards = { 0, 8, 20, 45, 100 }, BoxCash = { 0, 0, 0, 5, 20 };
	static readonly (int item, int count)[] Daily = { (Coin, 100), (Coin, 200), (Cash, 5), (Coin, 300), (Coin, 400), (Cash, 10), (Cash, 20) };
	static readonly string[] Countries = { "US", "GB", "DE", "FR", "JP", "KR", "BR", "IN", "CN", "RU", "TR", "IT" };

	public string Notice;
	public bool StopServer;
	public int[] NewerVersion;
	// The operator's mails (from the command line), in every new player's inbox.
	public readonly List<Mail> News = new List<Mail>();
	// The server's own address, where the challenge link points.
	public string BaseUrl = "";
	readonly Tables t;
	readonly Random rnd = new Random();
	readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
	readonly Dictionary<string, JObject> challenges = new Dictionary<string, JObject>();
	readonly HashSet<string> usedCdk = new HashSet<string>();
	readonly Dictionary<string, Func<Player, F, object>> paths;
	int nextId = 100000, nextBox = 1;

	public Handlers(Tables tables)
	{
		t = tables;
		paths = new Dictionary<string, Func<Player, F, object>>
		{
			["upload/localLanguage"] = (p, f) => { p.Language = S(f, "language"); return Ok(); },
			["reward/day/info"] = (p, f) => { RollDaily(p); return Ok(DailyInfo(p)); },
			["reward/day/receive"] = DailyReceive,
			["spin/info"] = (p, f) => Ok(SpinInfo(p)),
			["spin"] = Spin,
			["country/replace"] = Nation,
			["star/info"] = (p, f) => Ok(StarInfo(p, I(f, "type"))),
			["star/receive"] = StarReceive,
			["item/unLock"] = Unlock,
			["item/replace"] = Equip,
			["item/levelUp"] = LevelUp,
			["cash/decrement"] = Decrement,
			["purchase/cash"] = (p, f) => Err("14"),
			["purchase/oppo/verification"] = (p, f) => Err("14"),
			["lorrofen/purchase"] = (p, f) => Err("14"),
			["purchase/coin"] = BuyCoin,
			["match/info"] = (p, f) => Ok(t.Match.Select(m => Entry((int)m["id"])).ToArray()),
			["battle/match"] = Match,
			["battle/upload"] = RoundUpload,
			["battle/result/upload"] = MatchResult,
			["career/info"] = (p, f) => Ok(Career(p)),
			["career/playerInfo"] = (p, f) => players.TryGetValue(S(f, "player_id"), out var o) ? Ok(Career(o)) : Err("10"),
			["career/reset"] = CareerReset,
			["purchase/activity/info"] = (p, f) => Ok(new { list = Offers().ToArray() }),
			["halloween/chest/info"] = (p, f) => Ok(new { list = Enumerable.Range(1, ChestPacks.Length).Select(Chest).ToArray() }),
			["halloween/chest/purchase"] = BuyChest,
			["purchase/information"] = (p, f) => Ok(t.Cash.Select(c => new { is_double = true }).ToArray()),
			["purchase/card/info"] = (p, f) => Ok(Enumerable.Range(1, 3).Select(CardPack).ToArray()),
			["purchase/card/purchase"] = BuyCard,
			["chest/info"] = (p, f) => Ok(BoxInfo(p)),
			["rank/info"] = Rank,
			["chest/receive"] = FreeMasterBox,
			["chest/unlock/reward"] = (p, f) => OpenSlot(p, I(f, "position_id"), false),
			["chest/unlock/atOnce"] = (p, f) => OpenSlot(p, I(f, "position"), true),
			["box/unlock/atOnce"] = QuickOpen,
			["reward/videoBox/receive"] = VideoBox,
			["chest/coolDown"] = StartUnlock,
			["chest/coolDown/video"] = VideoCoolDown,
			["reward/freeCoin/info"] = (p, f) => Ok(Bonus(p)),
			["reward/freeCoin"] = FreeCoin,
			["reward/inbox/info"] = (p, f) => Ok(Mails(p)),
			["reward/inbox/receive"] = (p, f) => MailReceive(p, S(f, "id")),
			["checkpoint/info"] = (p, f) => Ok(p.Levels.TryGetValue(I(f, "type"), out var s) ? s : ""),
			["checkpoint/upload"] = LevelUpload,
			["checkpoint/upload/fail"] = (p, f) => { p.Fails++; return Ok(LoseGift(p)); },
			["feedback"] = (p, f) => { p.Feedback.Add(S(f, "name") + " <" + S(f, "email") + ">: " + S(f, "content")); return Ok(); },
			["heartbeat"] = (p, f) => { p.Beats++; return Ok(); },
			["verificationCode"] = (p, f) => { string c = rnd.Next(0x10000000, int.MaxValue).ToString("x"); p.Codes.Add(c); return Ok(new { code = c }); },
			["reward/match/freeCoin"] = MatchVideo,
			["reward/deeplink"] = Share,
			["head/image/upload"] = (p, f) => { int h = I(f, "head_id"); if (h < 0 || h > p.UnlockHead || (h == 0 && p.FacebookId == "")) return Err("10"); p.Head = h; return Ok(); },
			["reward/random/receive"] = RandomGift,
			["special/chest"] = (p, f) => Ok(),
			["chest/dayActive/info"] = (p, f) => Ok(DayChest(p)),
			["email/info"] = (p, f) => Ok(Mails(p)),
			["email/delete"] = (p, f) => { var ids = List(f, "delete_list"); p.Mails.RemoveAll(m => ids.Contains(m.Id)); return Ok(); },
			["email/read"] = (p, f) => { var ids = List(f, "read_list"); p.Mails.ForEach(m => m.Read |= ids.Contains(m.Id)); return Ok(); },
			["email/receive"] = (p, f) => MailReceive(p, S(f, "receive_list")),
			["upload/wifpvp/coin"] = WifiCoin,
			["challenge/career"] = (p, f) => Ok(ChallengeCareer(p)),
			["challenge/info"] = ChallengeInfo,
			["upload/challenge/info"] = ChallengeUpload,
			["upload/challenge/result"] = ChallengeResult,
			["lorrofen/cdk/reward"] = Cdk,
			["lorrofen/star/reward"] = Rate,
			["alter/name"] = Rename,
		};
	}

	// Dispatches on the longest known path the URL ends with; null means 404.
	public object Handle(string url, F f)
	{
		lock (this)
		{
			string Is(string k) => url.EndsWith("/" + k) ? k : null;
			if (Is("version") != null) return Version(f);
			if (Is("login") != null) return Login(f);
			if (Is("notice/info") != null) return Ok(new { show_announcement = Notice != null || StopServer, stop_server = StopServer, content = Notice ?? (StopServer ? "The server is under maintenance. Please try again later." : "") });
			if (Is("lorrofen/callback") != null) return Err("14");
			string key = paths.Keys.Where(k => Is(k) != null).OrderByDescending(k => k.Length).FirstOrDefault();
			if (key == null) return null;
			if (!players.TryGetValue(S(f, "user_id"), out var p) || (f.ContainsKey("connection_id") && f["connection_id"] != p.Conn)) return Err("20");
			int week = (p.DayIndex + 3) / 7;
			if (p.Week != week) { p.LastWeekGold = p.Week == week - 1 ? p.WeekGold : 0; p.WeekGold = p.WeekWins = 0; p.Week = week; }
			return paths[key](p, f);
		}
	}

	static object Ok(object data = null) => new { code = "200", success = "true", data = data ?? new { } };
	static object Err(string code) => new { code, success = "false" };
	static string S(F f, string k) => f.TryGetValue(k, out var v) && v != null ? v : "";
	static int I(F f, string k) => int.TryParse(S(f, k), out int v) ? v : 0;
	static List<string> List(F f, string k) => S(f, k).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
	static bool UseCode(Player p, F f) => p.Codes.Remove(S(f, "code"));
	static int Secs(DateTime at) => Math.Max(0, (int)Math.Ceiling((at - DateTime.UtcNow).TotalSeconds));
	object Money(Player p) => new { current_coin = (int)p.Coin, current_cash = p.Cash };

	object Version(F f)
	{
		var v = NewerVersion ?? t.Version;
		var c = S(f, "version").Split('.').Select(x => int.TryParse(x, out int n) ? n : 0).Concat(new int[3]).Take(3).ToArray();
		if (NewerVersion == null && S(f, "version") != "" && string.Compare(string.Join(".", c), string.Join(".", v)) < 0) v = c;
		return Ok(new { Major_Version_Number = v[0], Minor_Version_Number = v[1], Revision_Number = v[2] });
	}

	object Login(F f)
	{
		string fb = S(f, "facebook_id"), dev = S(f, "device_id");
		if (fb == "" && dev == "") return Err("9");
		var p = players.Values.FirstOrDefault(x => fb != "" ? x.FacebookId == fb : x.FacebookId == "" && x.DeviceId == dev);
		if (p == null)
		{
			p = new Player { Id = (++nextId).ToString(), FacebookId = fb, DeviceId = dev, Country = S(f, "country") };
			p.Name = S(f, "user_name") != "" ? S(f, "user_name") : "Guest" + p.Id;
			var m = new Mail { Id = "1", Title = "Welcome", Content = "Welcome, archer!", Sent = DateTime.UtcNow, Attached = true };
			m.Rewards.Add((Coin, 500));
			p.Mails.Add(m);
			foreach (var o in News) p.Mails.Add(new Mail { Id = (p.Mails.Count + 1).ToString(), Title = o.Title, Content = o.Content, Sent = m.Sent, Attached = o.Rewards.Count > 0, Rewards = o.Rewards });
			players[p.Id] = p;
		}
		p.Conn = Guid.NewGuid().ToString("N");
		RollDaily(p);
		bool popup = p.LoginDay != DateTime.UtcNow.Date && Offers().Any();
		p.LoginDay = DateTime.UtcNow.Date;
		return Ok(new
		{
			user_id = p.Id, user_name = p.Name, connection_id = p.Conn, head = p.Head, unlock_head = p.UnlockHead,
			coin = p.Coin, cash = p.Cash, bow = p.Bow, arrow = p.Arrow, sight = p.Sight,
			country = p.Country, country_cost = NationCost, country_count = p.FreeNation,
			unread_emails = p.Mails.Count(m => !m.Read), daily_receive = !p.DailyClaimed, bonus_receive = p.FreeCoinAt <= DateTime.UtcNow,
			day_active = DayChestOpen(p), free_spin = p.SpinDay != DateTime.UtcNow.Date, free_match_cool_down = Secs(p.FreeMatchAt),
			share_receive = p.ShareDay != DateTime.UtcNow.Date, share_reward = ShareReward,
			normal_deeplink = "archery://invite/" + p.Id, challenge_deeplink = BaseUrl + "challenge?game=archery", map_ad = true, rate = !p.RateGot, rate_reward_got = p.RateGot,
			popup, special_time = 0, auto_jump_bonus = false, no_tip_jump_shop = false, test_device = false
		});
	}

	#region rewards
	void Give(Player p, int item, int count, List<object> cards = null)
	{
		if (item == Coin) p.Coin += count;
		else if (item == Cash) p.Cash += count;
		else AddCards(p, item, count, cards);
	}

	void AddCards(Player p, int cate, int count, List<object> cards)
	{
		bool first = !p.Items.ContainsKey(cate);
		if (first) p.Items[cate] = new[] { 1, count }; else p.Items[cate][1] += count;
		cards?.Add(new { id = cate, count, first_get = first });
	}

	int DrawItem(int maxQuality)
	{
		var pool = t.Items.Where(i => (int)i["quality"] <= Math.Clamp(maxQuality, 1, 3)).ToList();
		return (int)pool[rnd.Next(pool.Count)]["id"];
	}

	int DrawQuality() { int r = rnd.Next(100); return r < 60 ? 1 : r < 88 ? 2 : r < 98 ? 3 : 4; }

	Box NewBox(int field, int q) => new Box
	{
		Id = nextBox++, Quality = q, Field = Math.Max(1, field), Total = BoxCards[q] * (1 + field / 3),
		Coin = rnd.Next(20, 40) * q * Math.Max(1, field), Duration = BoxHours[q] * 3600
	};

	// Opens a chest: its coins and cash, and its cards spread over a few item categories of the item table.
	object Open(Player p, Box b, int withItem = 0)
	{
		var cards = new List<object>();
		int kinds = Math.Min(b.Quality + 1, 4), left = b.Total;
		var ids = new List<int>();
		if (withItem != 0 && t.Items.Any(i => (int)i["id"] == withItem)) ids.Add(withItem);
		while (ids.Count < kinds) { int id = DrawItem(b.Quality); if (!ids.Contains(id)) ids.Add(id); }
		for (int i = 0; i < ids.Count; i++)
		{
			int n = i == ids.Count - 1 ? left : Math.Max(1, left / (ids.Count - i) + rnd.Next(-1, 2));
			n = Math.Min(n, left - (ids.Count - 1 - i));
			if (n > 0) { AddCards(p, ids[i], n, cards); left -= n; }
		}
		p.Coin += b.Coin; p.Cash += BoxCash[b.Quality];
		return new { coin = b.Coin, cash = BoxCash[b.Quality], cards };
	}

	// The reward is opened first, so current_cash holds the chest's cash.
	object Opened(Player p, Box b, float reset = 0, int withItem = 0) => Ok(new { reward = Open(p, b, withItem), current_cash = p.Cash, reset_time = reset });
	#endregion

	#region daily, bonus, wheel
	void RollDaily(Player p)
	{
		var today = DateTime.UtcNow.Date;
		if (p.DailyDay == today) return;
		p.DailyStreak = p.DailyClaimed && p.DailyDay == today.AddDays(-1) ? (p.DailyStreak + 1) % 7 : 0;
		p.DailyClaimed = false;
		p.DailyDay = today;
	}

	object DailyInfo(Player p) => new { receive = !p.DailyClaimed, receive_days = p.DailyStreak, list = Daily.Select(d => new { item_id = d.item, count = d.count }).ToArray() };

	object DailyReceive(Player p, F f)
	{
		RollDaily(p);
		if (p.DailyClaimed) return Err("1");
		var d = Daily[p.DailyStreak];
		int count = d.count * (I(f, "type") == 1 ? 2 : 1);
		Give(p, d.item, count);
		p.DailyClaimed = true;
		return Ok(new { reward = new { item_id = d.item, count } });
	}

	object Bonus(Player p)
	{
		if (p.VideoBoxItem == 0) p.VideoBoxItem = DrawItem(2);
		return new
		{
			receive = p.FreeCoinAt <= DateTime.UtcNow, reset_time = Secs(p.FreeCoinAt), free_coin = 100, video_coin = 200, video_cash = 2,
			current_coin = (int)p.Coin, current_cash = p.Cash, video_box_receive = p.VideoBoxDay != p.DayIndex, video_box_target = 5,
			video_box_quality = 2, video_box_item_id = p.VideoBoxItem, video_box_coin = BoxCoinShown(2), video_box_cash = BoxCash[2]
		};
	}

	static int BoxCoinShown(int q) => 30 * q;

	object FreeCoin(Player p, F f)
	{
		int type = I(f, "type");
		if (type == 0)
		{
			if (p.FreeCoinAt > DateTime.UtcNow) return Err("1");
			p.FreeCoinAt = DateTime.UtcNow.AddHours(4);
			p.Coin += 100;
		}
		else
		{
			if (!UseCode(p, f)) return Err("1");
			if (type == 2) p.Cash += 2; else p.Coin += type == 3 ? 100 : 200;
		}
		return Ok(Bonus(p));
	}

	object VideoBox(Player p, F f)
	{
		if (p.VideoBoxDay == p.DayIndex) return Err("1");
		p.VideoBoxDay = p.DayIndex;
		var b = NewBox(1, 2); b.Coin = BoxCoinShown(2);
		int item = I(f, "item_id");
		p.VideoBoxItem = 0;
		return Opened(p, b, 0, item);
	}

	List<(int, int)> NewWheel(bool super) => Enumerable.Range(0, 10).Select(i =>
		i % 5 == 2 ? (Cash, (super ? 20 : 5) * (1 + rnd.Next(3))) : i % 5 == 4 ? (DrawItem(super ? 3 : 2), super ? 10 : 3) : (Coin, (super ? 500 : 100) * (1 + rnd.Next(5)))).ToList();

	object SpinInfo(Player p)
	{
		if (p.Wheel == null || p.WheelDay != p.DayIndex) { p.Wheel = NewWheel(false); p.SuperWheel = NewWheel(true); p.WheelDay = p.DayIndex; p.SpinSet++; }
		object L(List<(int item, int count)> w) => w.Select(x => new { item_id = x.item, count = x.count }).ToArray();
		return new
		{
			cost = p.SpinDay == DateTime.UtcNow.Date ? 100 : 0, video_time = Secs(p.VideoSpinAt), resource_id = p.SpinSet, lists = L(p.Wheel),
			super_cost = SuperCost, super_resource_id = p.SpinSet, super_lists = L(p.SuperWheel)
		};
	}

	object Spin(Player p, F f)
	{
		SpinInfo(p);
		int type = I(f, "type");
		if (!UseCode(p, f)) return Err("1");
		if (I(f, "resource_id") != p.SpinSet) return Err("10");
		int cost = 0;
		if (type == 1) { if (p.SpinDay == DateTime.UtcNow.Date) return Err("1"); p.SpinDay = DateTime.UtcNow.Date; }
		else if (type == 0) { if (p.VideoSpinAt > DateTime.UtcNow) return Err("1"); p.VideoSpinAt = DateTime.UtcNow.AddMinutes(30); }
		else { if (p.Cash < SuperCost) return Err("2"); p.Cash -= cost = SuperCost; }
		int index = rnd.Next(10);
		var r = (type == 2 ? p.SuperWheel : p.Wheel)[index];
		Give(p, r.item, r.count);
		return Ok(new { index, reward = new { item_id = r.item, count = r.count }, current_coin = (int)p.Coin, current_cash = p.Cash, cost_cash = cost });
	}

	object Share(Player p, F f)
	{
		if (!UseCode(p, f) || p.ShareDay == DateTime.UtcNow.Date) return Err("1");
		p.ShareDay = DateTime.UtcNow.Date;
		p.Cash += ShareReward;
		return Ok(Money(p));
	}

	object Rate(Player p, F f)
	{
		if (!UseCode(p, f) || p.RateGot) return Err("1");
		p.RateGot = true;
		p.Coin += RateReward;
		return Ok(Money(p));
	}

	object Cdk(Player p, F f)
	{
		string code = S(f, "cdk_code"), pro = S(f, "product_id");
		var row = t.Cash.FirstOrDefault(c => (string)c["androidId"] == pro || (string)c["iosId"] == pro);
		if (code == "" || row == null) return Err("19");
		if (!usedCdk.Add(code)) return Err("1");
		p.Cash += (int)row["realNum"];
		return Ok(new { list = new[] { new { item_id = Cash, count = (int)row["realNum"] } } });
	}
	#endregion

	#region chests
	bool DayChestOpen(Player p) => p.DayChestDay != p.DayIndex;

	object DayChest(Player p)
	{
		if (p.DayChestItem == "" || p.DayChestDrawn != p.DayIndex)
		{
			int q = DrawQuality();
			p.DayChestItem = DrawItem(q) + q.ToString(); p.DayChestDrawn = p.DayIndex; p.DayChestQuality = q;
		}
		return new { day_active = DayChestOpen(p), day_active_chest = new { item_id = p.DayChestItem, cost = 10 * p.DayChestQuality, coin = BoxCoinShown(p.DayChestQuality).ToString() } };
	}

	object RandomGift(Player p, F f)
	{
		DayChest(p);
		if (!DayChestOpen(p) || S(f, "item_id") != p.DayChestItem) return Err("1");
		if (I(f, "type") == 0) { int cost = 10 * p.DayChestQuality; if (p.Cash < cost) return Err("2"); p.Cash -= cost; }
		else if (!UseCode(p, f)) return Err("1");
		p.DayChestDay = p.DayIndex;
		var b = NewBox(1, p.DayChestQuality); b.Coin = BoxCoinShown(b.Quality);
		return Opened(p, b, 0, int.Parse(p.DayChestItem.Substring(0, 3)));
	}

	// Card packs 1..3, sold in the shop and as the event's chests: a box of the next quality with fixed coins and cards.
	static int PackCost(int id) => 60 * id;
	static int PackCoin(int id) => BoxCoinShown(id + 1) * 3;
	object CardPack(int id) => new { id, cost_cash = PackCost(id), gold = PackCoin(id).ToString(), total = (BoxCards[id + 1] * 2).ToString(), rare = id, legend = id == 3 ? 1 : 0 };

	object BuyPack(Player p, int id)
	{
		if (p.Cash < PackCost(id)) return Err("2");
		p.Cash -= PackCost(id);
		var b = NewBox(3, id + 1); b.Coin = PackCoin(id); b.Total = BoxCards[id + 1] * 2;
		return Opened(p, b);
	}

	object BuyCard(Player p, F f) { int id = I(f, "id"); return id < 1 || id > 3 ? Err("10") : BuyPack(p, id); }

	// The event's chests 1 (frame 1, festival) and 2 (frame 2, general): the pack each sells, until the event ends.
	static readonly int[] ChestPacks = { 2, 1 };
	readonly DateTime chestsEnd = DateTime.UtcNow.AddDays(7);
	object Chest(int id) => new { id, frame = id, diff = Secs(chestsEnd), discount = 0, gold = PackCoin(ChestPacks[id - 1]), cost_cash = PackCost(ChestPacks[id - 1]), cost_cash_5 = 5 * PackCost(ChestPacks[id - 1]) };
	object BuyChest(Player p, F f) { int id = I(f, "id"); return id < 1 || id > ChestPacks.Length || Secs(chestsEnd) == 0 ? Err("10") : BuyPack(p, ChestPacks[id - 1]); }

	object BoxInfo(Player p)
	{
		if (p.FreeBoxCount == 0 && p.FreeBoxAt <= DateTime.UtcNow) p.FreeBoxCount = 1;
		return new
		{
			free_box = new { count = p.FreeBoxCount, progress = 0, reset_time = (float)Secs(p.FreeBoxAt) },
			major_box_box = new { count = 1, progress = p.MasterProgress, reset_time = 0f },
			box = p.Slots.Select((b, i) => (b, i)).Where(x => x.b != null).Select(x => new
			{
				position = x.i + 1, quality = x.b.Quality, name = (string)t.Entry(x.b.Field)?["name"] ?? "", coin = x.b.Coin.ToString(),
				total = x.b.Total, coolDown = (float)x.b.Left, start_at = x.b.StartedAt?.ToString("o") ?? ""
			}).ToArray()
		};
	}

	object FreeMasterBox(Player p, F f)
	{
		BoxInfo(p);
		if (I(f, "type") == 0)
		{
			if (p.FreeBoxCount == 0) return Err("3");
			p.FreeBoxCount = 0; p.FreeBoxAt = DateTime.UtcNow.AddHours(4);
			return Opened(p, NewBox(1, 1), 4 * 3600);
		}
		if (p.MasterProgress < 10) return Err("3");
		p.MasterProgress = 0;
		return Opened(p, NewBox(3, 3));
	}

	Box Slot(Player p, int pos) => pos >= 1 && pos <= 4 ? p.Slots[pos - 1] : null;
	static int QuickCost(Box b) => (int)Math.Ceiling(b.Left / 600.0);

	object OpenSlot(Player p, int pos, bool pay)
	{
		var b = Slot(p, pos);
		if (b == null || (!pay && (b.StartedAt == null || b.Left > 0))) return Err("3");
		if (pay) { if (p.Cash < QuickCost(b)) return Err("2"); p.Cash -= QuickCost(b); }
		p.Slots[pos - 1] = null;
		return Opened(p, b);
	}

	object QuickOpen(Player p, F f)
	{
		int id = I(f, "chest_id");
		var b = p.Unplaced?.Id == id ? p.Unplaced : p.Slots.FirstOrDefault(s => s?.Id == id);
		if (b == null) return Err("3");
		if (p.Cash < QuickCost(b)) return Err("2");
		p.Cash -= QuickCost(b);
		if (b == p.Unplaced) p.Unplaced = null; else p.Slots[Array.IndexOf(p.Slots, b)] = null;
		return Opened(p, b);
	}

	object StartUnlock(Player p, F f)
	{
		var b = Slot(p, I(f, "position"));
		if (b == null || b.StartedAt != null) return Err("3");
		if (p.Slots.Any(s => s != null && s.StartedAt != null && s.Left > 0)) return Err("7");
		b.StartedAt = DateTime.UtcNow;
		return Ok();
	}

	object VideoCoolDown(Player p, F f)
	{
		if (!UseCode(p, f)) return Err("1");
		var b = Slot(p, I(f, "position"));
		if (b == null || b.StartedAt == null) return Err("3");
		b.StartedAt = b.StartedAt.Value.AddHours(-1);
		return Ok(new { coolDown = (float)b.Left });
	}
	#endregion

	#region items, currency, profile
	object Unlock(Player p, F f)
	{
		int id = I(f, "item_id");
		if (!t.Items.Any(i => (int)i["id"] == id)) return Err("6");
		if (p.Items.ContainsKey(id)) return Err("7");
		p.Items[id] = new[] { 1, 0 };
		return Ok();
	}

	object Equip(Player p, F f)
	{
		int id = I(f, "item_id");
		if (!p.Items.ContainsKey(id)) return Err("6");
		if (id / 100 == 1) p.Bow = id; else if (id / 100 == 2) p.Arrow = id; else p.Sight = id;
		return Ok();
	}

	object LevelUp(Player p, F f)
	{
		int id = I(f, "item_id");
		if (!p.Items.TryGetValue(id, out var it)) return Err("6");
		var row = t.LevelRow(id, it[0]);
		int max = (int)t.Items.First(i => (int)i["id"] == id)["max_level"];
		if (row == null || it[0] >= max || it[1] < (int)row["exp_to_next"]) return Err("8");
		if (p.Coin < (int)row["coin_to_next"]) return Err("4");
		p.Coin -= (int)row["coin_to_next"]; it[1] -= (int)row["exp_to_next"]; it[0]++;
		return Ok(new { current_coin = p.Coin });
	}

	object Decrement(Player p, F f)
	{
		int count = I(f, "count");
		if (count < 0) return Err("9");
		if (I(f, "type") == 0) { if (p.Coin < count) return Err("4"); p.Coin -= count; }
		else { if (p.Cash < count) return Err("2"); p.Cash -= count; }
		return Ok(Money(p));
	}

	object BuyCoin(Player p, F f)
	{
		var row = t.Coin.FirstOrDefault(c => (int)c["id"] == I(f, "purchase_id"));
		if (row == null) return Err("10");
		if (p.Cash < (int)row["price"]) return Err("2");
		p.Cash -= (int)row["price"]; p.Coin += (int)row["realNum"];
		return Ok(Money(p));
	}

	object Nation(Player p, F f)
	{
		string c = S(f, "country");
		if (c == "") return Err("9");
		if (p.FreeNation > 0) p.FreeNation--;
		else { if (p.Cash < NationCost) return Err("2"); p.Cash -= NationCost; }
		p.Country = c;
		return Ok(new { coin = (int)p.Coin, cash = p.Cash, country = new { name = c, count = p.FreeNation, cost = NationCost } });
	}

	object Rename(Player p, F f)
	{
		string n = S(f, "name").Trim();
		if (n == "") return Err("9");
		if (players.Values.Any(o => o != p && o.Name == n)) return Err("21");
		p.Name = n;
		return Ok();
	}

	object Career(Player p)
	{
		int games = p.Wins + p.Losses;
		return new
		{
			empty = games == 0, guest_id = p.Id, record = p.Wins + "-" + p.Losses, rate = (games == 0 ? 0 : p.Wins * 100 / games) + "%",
			ten_point = p.TenPoints, best_shoot_off = p.BestShootOff < 0 ? "-" : p.BestShootOff.ToString(), two_round_won = p.TwoRoundWon,
			weekly_win = p.WeekWins, bow = p.Bow, arrow = p.Arrow, sight = p.Sight, cost_cash = ResetCost
		};
	}

	object CareerReset(Player p, F f)
	{
		if (p.Cash < ResetCost) return Err("2");
		p.Cash -= ResetCost;
		p.Wins = p.Losses = p.TenPoints = p.TwoRoundWon = p.WeekWins = 0; p.BestShootOff = -1;
		return Ok(Career(p));
	}

	object Rank(Player p, F f)
	{
		bool national = I(f, "type") == 1;
		var pool = players.Values.Where(o => !national || o.Country == p.Country).ToList();
		object Rows(Func<Player, int> gold) => pool.OrderByDescending(gold).Take(50).Select((o, i) => new
		{
			user_id = o.Id, user_name = o.Name, name = o.Name, facebook_id = o.FacebookId, head_id = o.Head, head_url = "",
			country = o.Country, rank = (i + 1).ToString(), gold = gold(o)
		}).ToArray();
		var now = DateTime.UtcNow;
		var monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7) + 7);
		return Ok(new
		{
			current_rank = pool.OrderByDescending(o => o.WeekGold).ToList().IndexOf(p) + 1, gold = p.WeekGold, week = Rows(o => o.WeekGold),
			last_rank = pool.OrderByDescending(o => o.LastWeekGold).ToList().IndexOf(p) + 1, last_gold = p.LastWeekGold, last_week = Rows(o => o.LastWeekGold),
			reward = new[] { 5000, 3000, 2000, 1000, 500, 300, 100 }, reset_time = Secs(monday).ToString()
		});
	}

	IEnumerable<object> Offers() => t.Purchase.Where(x => ((string)x["identifier"]).StartsWith("gift_")).Select((x, i) => new
	{
		identifier = (string)x["identifier"], item_id = (int)t.Items[i * 9 % t.Items.Count]["id"], price = (string)x["price"],
		original_price = (decimal.Parse((string)x["price"], System.Globalization.CultureInfo.InvariantCulture) * 2).ToString(System.Globalization.CultureInfo.InvariantCulture),
		discount = "50%", frame = i + 1
	});

	object LoseGift(Player p)
	{
		var o = (dynamic)Offers().First();
		return new { popup = p.Fails % 3 == 0, o.identifier, o.item_id, o.price, o.original_price, o.discount, o.frame };
	}

	object LevelUpload(Player p, F f)
	{
		string d = S(f, "data");
		if (d.Any(c => c < '0' || c > '3')) return Err("9");
		p.Levels[I(f, "type")] = d;
		return Ok();
	}

	object StarInfo(Player p, int type)
	{
		p.StarClaimed.TryAdd(type, new HashSet<int>());
		int star = p.Levels.TryGetValue(type, out var s) ? s.Sum(c => c - '0') : 0;
		return new { star, levels = t.Star.Select(r => new { claimed = p.StarClaimed[type].Contains((int)r["id"]) }).ToArray() };
	}

	object StarReceive(Player p, F f)
	{
		int type = I(f, "type"), level = I(f, "level");
		dynamic info = StarInfo(p, type);
		var row = t.Star.FirstOrDefault(r => (int)r["id"] == level);
		if (row == null || info.star < (int)row["star"]) return Err("10");
		if (!p.StarClaimed[type].Add(level)) return Err("1");
		return Opened(p, NewBox(1 + level / 7, Math.Min(4, (int)row["quality"])));
	}

	object Mails(Player p) => new
	{
		list = p.Mails.Select(m => new
		{
			id = m.Id, title = m.Title, sender = "Archery", content = m.Content, send_date = m.Sent.ToString("yyyy-MM-dd"),
			expiry_date = m.Sent.AddDays(30).ToString("yyyy-MM-dd"), have_read = m.Read, have_attachment = m.Attached,
			rewards = m.Rewards.Select(r => new { item_id = r.item, count = r.count }).ToArray(), have_link = false, link_type = 0, link_url = "", link_show = ""
		}).ToArray()
	};

	object MailReceive(Player p, string list)
	{
		var ids = list.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		var got = p.Mails.Where(m => ids.Contains(m.Id) && m.Attached).ToList();
		if (got.Count == 0) return Err("1");
		var all = new List<object>();
		foreach (var m in got) { m.Attached = false; m.Read = true; foreach (var r in m.Rewards) { Give(p, r.item, r.count); all.Add(new { item_id = r.item, count = r.count }); } }
		return Ok(new { list = all });
	}
	#endregion

	#region matches and challenges
	object Entry(int field)
	{
		var e = t.Entry(field);
		return e == null ? null : new { id = (int)e["id"], name = (string)e["name"], fee = (int)e["fee"], price = (int)e["price"] };
	}

	JObject Level(int field)
	{
		int per = Math.Max(1, t.Levels.Count / Math.Max(1, t.Match.Count));
		return t.Levels[Math.Min(t.Levels.Count - 1, (field - 1) * per + rnd.Next(per))];
	}

	object Match(Player p, F f)
	{
		int field = I(f, "field");
		if (Entry(field) == null) return Err("10");
		bool free = S(f, "is_free").Equals("true", StringComparison.OrdinalIgnoreCase);
		if (free && field == 2) { if (p.FreeMatchAt > DateTime.UtcNow) return Err("10"); p.FreeMatchAt = DateTime.UtcNow.AddDays(1); }
		var lv = Level(field);
		var target = new { name = "Target_" + (string)lv["TargetType"], speed = (float)lv["targetMoveSpeed"] };
		var status = Enumerable.Range(0, 4).Select(i =>
		{
			var l = Level(field);
			float w = (float)((double)l["WindMin"] + rnd.NextDouble() * ((double)l["WindMax"] - (double)l["WindMin"]));
			return new { distance = (float)l["TargetDistance"], speed = rnd.Next(2) == 0 ? w : -w };
		}).ToArray();
		var others = players.Values.Where(o => o != p).ToList();
		var o = others.Count > 0 ? others[rnd.Next(others.Count)] : null;
		int q = Math.Min(3, 1 + field / 3);
		var opp = new
		{
			name = o?.Name ?? "Archer" + rnd.Next(1000, 10000), country = o?.Country ?? Countries[rnd.Next(Countries.Length)],
			head_id = o?.Head ?? 1 + rnd.Next(3), icon_url = "",
			equip_bow = o?.Bow ?? DrawIn(100, q), equip_arrow = o?.Arrow ?? DrawIn(200, q), equip_sight = o?.Sight ?? DrawIn(300, q)
		};
		float skill = 0.9f - 0.05f * field;
		var rounds = Enumerable.Range(0, 4).Select(i => new { vaild = true, shots = Enumerable.Range(0, i == 3 ? 1 : 2).Select(_ => (float)Math.Round(rnd.NextDouble() * skill, 3)).ToArray() }).ToArray();
		p.MatchField = field; p.MatchFree = free;
		p.LastMatch = JObject.FromObject(new { target, status, enrty = Entry(field) });
		return Ok(new { opp_info = opp, rounds, status, target });
	}

	int DrawIn(int kind, int q)
	{
		var pool = t.Items.Where(i => (int)i["id"] / 100 == kind / 100 && (int)i["quality"] <= q).ToList();
		return (int)pool[rnd.Next(pool.Count)]["id"];
	}

	object RoundUpload(Player p, F f)
	{
		try
		{
			var d = JObject.Parse(S(f, "data"));
			p.TenPoints += d["shots"]?.Count(s => (int?)s["result"] >= 10) ?? 0;
		}
		catch (Newtonsoft.Json.JsonException) { return Err("9"); }
		return Ok();
	}

	object MatchResult(Player p, F f)
	{
		if (!UseCode(p, f)) return Err("1");
		int field = I(f, "match_id");
		var e = t.Entry(field);
		if (e == null || field != p.MatchField) return Err("9");
		p.MatchField = 0;
		bool win = S(f, "result") == "true";
		Box b = null;
		int video = p.MatchFree ? 0 : (int)e["fee"] / 2; // a loss's video gives back half the fee paid, a win's half the prize
		if (win)
		{
			int price = (int)e["price"];
			p.Wins++; p.WeekWins++; p.Coin += price; p.WeekGold += price; video = price / 2;
			if (I(f, "round") == 2) p.TwoRoundWon++;
			p.MasterProgress = Math.Min(10, p.MasterProgress + 1);
			b = NewBox(field, DrawQuality());
			int free = Array.IndexOf(p.Slots, null);
			if (free >= 0) p.Slots[free] = b; else p.Unplaced = b;
		}
		else p.Losses++;
		p.MatchVideoCoin = video;
		return Ok(new
		{
			current_coin = (int)p.Coin, current_cash = p.Cash, video_coin = video, box_id = b?.Id ?? 0, box_quality = b?.Quality ?? 1,
			box_count = p.Slots.Count(s => s != null) + (p.Unplaced != null ? 1 : 0), cost_cash = b == null ? 0 : QuickCost(b), popup = false, special_time = 0
		});
	}

	object MatchVideo(Player p, F f)
	{
		if (!UseCode(p, f)) return Err("1");
		p.Coin += p.MatchVideoCoin; p.MatchVideoCoin = 0;
		return Ok(Money(p));
	}

	object WifiCoin(Player p, F f)
	{
		if (!UseCode(p, f)) return Err("1");
		int bet = I(f, "bet");
		if (!players.TryGetValue(S(f, "winner_id"), out var w) || !players.TryGetValue(S(f, "lose_id"), out var l) || w == l || bet <= 0) return Err("9");
		if (l.Coin < bet) return Err("4");
		l.Coin -= bet; w.Coin += bet;
		return Ok(new { list = new[] { w, l }.Select(x => new { user_id = x.Id, current_coin = (int)x.Coin }).ToArray() });
	}

	object ChallengeCareer(Player p) => new
	{
		total = p.Challenges.Count, win = p.ChWin.ToString(), lose = p.ChLose.ToString(), drawn = p.ChDraw.ToString(),
		info = p.Challenges.Select(c => new { opp_name = c.opp, result = c.result, score = c.score, time = c.time.ToString("yyyy-MM-dd HH:mm") }).ToArray()
	};

	object ChallengeUpload(Player p, F f)
	{
		if (p.LastMatch == null) return Err("9");
		JObject d;
		try { d = JObject.Parse(S(f, "data")); } catch (Newtonsoft.Json.JsonException) { return Err("9"); }
		string id = (challenges.Count + 1).ToString();
		challenges[id] = new JObject { ["owner"] = p.Id, ["opp_info"] = d["opp_info"], ["grades"] = d["grades"], ["target"] = p.LastMatch["target"], ["status"] = p.LastMatch["status"], ["enrty"] = p.LastMatch["enrty"] };
		return Ok(new { challenge_id = id });
	}

	object ChallengeInfo(Player p, F f)
	{
		if (!challenges.TryGetValue(S(f, "challenge_id"), out var c)) return Err("10");
		p.LastMatch = new JObject { ["target"] = c["target"], ["status"] = c["status"], ["enrty"] = c["enrty"] };
		return Ok(new JObject { ["opp_info"] = c["opp_info"], ["grades"] = c["grades"], ["target"] = c["target"], ["status"] = c["status"], ["enrty"] = c["enrty"] });
	}

	object ChallengeResult(Player p, F f)
	{
		if (!challenges.TryGetValue(S(f, "challenge_id"), out var c)) return Err("10");
		JObject d;
		try { d = JObject.Parse(S(f, "data")); } catch (Newtonsoft.Json.JsonException) { return Err("9"); }
		int result = (int?)d["result"] ?? 0;
		string score = (string)d["score"] ?? "0:0";
		Record(p, (string)c["opp_info"]?["user_name"] ?? "", result, score);
		if (players.TryGetValue((string)c["owner"], out var owner) && owner != p)
			Record(owner, p.Name, result == 2 ? 2 : 1 - result, string.Join(":", score.Split(':').Reverse()));
		return Ok();
	}

	static void Record(Player p, string opp, int result, string score)
	{
		if (result == 1) p.ChWin++; else if (result == 2) p.ChDraw++; else p.ChLose++;
		p.Challenges.Add((opp, result, score, DateTime.UtcNow));
	}
	#endregion
}

/*
 * Holds the logged-in player's state in one lazily created instance. The constructor restores
 * coins, cash, nation and equipped ids from PlayerPrefs. JsonToUserData then overwrites them from
 * the login reply through the same setters, which save to PlayerPrefs again, and it reloads the
 * unsent PvP result and pending purchase receipts from files under the persistent data path.
 * Purchase records are added and erased around a store payment. The mail helpers filter, delete
 * and claim inboxData entries, with AddRewards routing each reward to coins, cash or the item
 * table.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's state: profile, currencies, equipment and the server data the windows read.
/// Coins, cash, nation and equipment are also kept in PlayerPrefs for offline play.
/// </summary>
public class UserData
{
	private static UserData _instance;

	public static UserData Instance { get { return GetInstance(); } }

	/// <summary>
	/// Created on first use; since the constructor reads PlayerPrefs, that first call loads the
	/// saved values.
	/// </summary>
	public static UserData GetInstance()
	{
		if (_instance == null)
		{
			_instance = new UserData();
		}
		return _instance;
	}

	// 身份
	public string user_id = string.Empty;
	public string user_name = string.Empty;
	public string facebook_id = string.Empty;
	public string facebook_name = string.Empty;
	public string connection_id = string.Empty;
	public string Adid = string.Empty;
	public string Idfa = string.Empty;
	public string GpsAdid = string.Empty;
	public string signalId = string.Empty;
	public string signalToken = string.Empty;
	public string Sex = string.Empty;
	public string Age = string.Empty;
	public string Email = string.Empty;
	public string oppoToken = string.Empty;
	public string oppoSsoid = string.Empty;
	public string lorrofenId = string.Empty;
	public string lorrofenToken = string.Empty;
	public bool isTestDevice;
	public int selectHead;
	/// <summary>
	/// Set only from the login reply and read through GetUnlockHead.
	/// </summary>
	private int unlockHead;
	private string nation;
	public int ChangeNationCost;
	public int FreeNationCount;

	// 货币和装备
	private long coin;
	private int cash;
	public int EquipedBowId;
	public int EquipedArrowId;
	public int EquipedSightId;

	// 服务器开关
	public string normal_deeplink = string.Empty;
	public string challenge_deeplink = string.Empty;
	public bool share_receive;
	public int share_reward;
	public bool map_ad;
	public bool rate;
	public bool rate_reward_got;
	public bool popup;
	public int special_time;
	public bool HomeAutoJump2Bonus;
	public bool NoTipJump2Shop;
	public bool dailyRewardReceive;
	public bool bonus;
	public bool day_active;
	public bool freeSpin;
	public bool freeSpinPoped;
	public bool normalAnnoucementPoped;
	/// <summary>
	/// Stored together with the moment it arrived, which JsonToUserData puts in
	/// TimeManager.GetFreeMatchMoment.
	/// </summary>
	public int freeMatchCoolDown;
	public int spinResetTime;
	/// <summary>
	/// The server's count; GenarateUnreadEmailNumber counts from inboxData instead.
	/// </summary>
	public int unreadEmails;

	// 服务器数据
	public DailyData dailyData;
	public BonusData bonusData;
	public PvpBoxData[] boxs;
	public FreeBoxData freeBoxData;
	public FreeBoxData masterBoxData;
	public ShopCardsData[] cardData;
	public CashShopData[] cashData;
	public CareerData careerData;
	public ChallengeRecordWrapper challengeData;
	public EmailListData inboxData;
	public RandomGiftData randomData;
	public AnnouncementData announcementData;
	public LuckyWheelData wheelData;
	public StarData starData;
	public EntryCondom entryData;
	public HalloweenBoxList halloweenBoxList;
	public SpecialDataList specialDataList;

	// 本地记录和缓存
	public LocalPvpResultRecord pvpRecord = new LocalPvpResultRecord();
	/// <summary>
	/// Starts as an empty array, not null, so the list copies in WritePurchaseRecord and
	/// ErasePurchaseRecord always have an array to copy.
	/// </summary>
	public PurchaseRecordList purchaseRecordList = new PurchaseRecordList { list = new PurchaseRecord[0] };
	public DotRecord dotRecord = new DotRecord();
	public List<string> readEmails = new List<string>();
	/// <summary>
	/// Head textures by id; GetTexture returns null for a missing id, and ClearTextureCacha empties
	/// the dictionary.
	/// </summary>
	public Dictionary<string, Texture2D> heads = new Dictionary<string, Texture2D>();
	/// <summary>
	/// GetRankFBName returns an empty string for ids not found here.
	/// </summary>
	public Dictionary<string, string> fbNames = new Dictionary<string, string>();

	private UserData()
	{
		// Coins are saved as a string because PlayerPrefs has no long type; long.Parse throws if
		// the stored text isn't a number.
		coin = long.Parse(PlayerPrefs.GetString(PlayerPreferDefine.Coin, "0"));
		cash = PlayerPrefs.GetInt(PlayerPreferDefine.Cash, 0);
		nation = PlayerPrefs.GetString(PlayerPreferDefine.Nation, string.Empty);
		// 101, 201 and 301 are the equipped ids used when nothing has been saved yet.
		EquipedBowId = PlayerPrefs.GetInt(PlayerPreferDefine.EquipBow, 101);
		EquipedArrowId = PlayerPrefs.GetInt(PlayerPreferDefine.EquipArrow, 201);
		EquipedSightId = PlayerPrefs.GetInt(PlayerPreferDefine.EquipSight, 301);
	}

	/// <summary>
	/// Login reply (the whole envelope). Keys of "data": user_id, user_name, connection_id (string); head, unlock_head,
	/// cash, bow, arrow, sight (int); coin (long); country (string), country_cost, country_count (int); unread_emails
	/// (int); daily_receive, bonus_receive, free_spin (bool); free_match_cool_down (int); share_receive
	/// (bool), share_reward (int); normal_deeplink, challenge_deeplink (string); map_ad, rate, rate_reward_got, popup
	/// (bool), special_time (int); auto_jump_bonus, no_tip_jump_shop, test_device (bool).
	/// </summary>
	public void JsonToUserData(string json)
	{
		// The whole envelope is parsed at once; keys missing from it leave their fields at
		// defaults, which then go through the setters like any other value.
		LoginData d = JsonUtility.FromJson<LoginReply>(json).data;
		// user_id must be set before the file loads below, since the purchase file name contains
		// it and the PvP record is matched against it.
		user_id = d.user_id;
		user_name = d.user_name;
		connection_id = d.connection_id;
		selectHead = d.head;
		unlockHead = d.unlock_head;
		// Setters rather than fields: each saves to PlayerPrefs, coins, cash and nation also
		// broadcast, and true makes the coin and cash texts redraw at once.
		SetCoin(d.coin, true);
		SetCash(d.cash, true);
		EquipBow(d.bow);
		EquipArrow(d.arrow);
		EquipSight(d.sight);
		SetNation(d.country);
		ChangeNationCost = d.country_cost;
		FreeNationCount = d.country_count;
		unreadEmails = d.unread_emails;
		dailyRewardReceive = d.daily_receive;
		bonus = d.bonus_receive;
		freeSpin = d.free_spin;
		freeMatchCoolDown = d.free_match_cool_down;
		// Stamps when the cooldown arrived, on the real-time clock counted from startup.
		TimeManager.GetFreeMatchMoment = Time.realtimeSinceStartup;
		share_receive = d.share_receive;
		share_reward = d.share_reward;
		normal_deeplink = d.normal_deeplink;
		challenge_deeplink = d.challenge_deeplink;
		map_ad = d.map_ad;
		rate = d.rate;
		rate_reward_got = d.rate_reward_got;
		popup = d.popup;
		special_time = d.special_time;
		HomeAutoJump2Bonus = d.auto_jump_bonus;
		NoTipJump2Shop = d.no_tip_jump_shop;
		isTestDevice = d.test_device;

		// 未上传的对战结果只属于记录它的玩家
		pvpRecord = new LocalPvpResultRecord();
		if (File.Exists(PvpRecordPath))
		{
			LocalPvpResultRecord saved = JsonUtility.FromJson<LocalPvpResultRecord>(File.ReadAllText(PvpRecordPath));
			if (saved != null && saved.user_id == user_id)
			{
				pvpRecord = saved;
			}
		}
		// Reset first, so a player without a file ends with no records; a file whose list is
		// missing is not loaded.
		purchaseRecordList = new PurchaseRecordList { list = new PurchaseRecord[0] };
		if (File.Exists(PurchaseRecordPath))
		{
			PurchaseRecordList saved = JsonUtility.FromJson<PurchaseRecordList>(File.ReadAllText(PurchaseRecordPath));
			if (saved != null && saved.list != null)
			{
				purchaseRecordList = saved;
			}
		}
	}

	/// <summary>
	/// Keeps the store receipt just paid until the game server has answered for it;
	/// PurchaseRestoreWindow sends the receipts left here again after the next login.
	/// </summary>
	public void WritePurchaseRecord(int itemId, int cashNum, int coinNum)
	{
		SDKManager sdk = SDKManager.GetInstance();
		// Copies the array into a list and appends; SavePurchaseRecords turns it back into the
		// array and the file.
		List<PurchaseRecord> list = new List<PurchaseRecord>(purchaseRecordList.list);
		// Receipt fields come from SDKManager's current payment, so this must run while that
		// payment is still current; a second call for the same payment adds a second record.
		list.Add(new PurchaseRecord { user_id = user_id, channel = (int)GameData.GetInstance().GetChannel(), identifier = sdk.curPayIdentifier,
			signature = sdk.curPaySignature, oder = sdk.curPayOder, json = sdk.curPayJson, item_id = itemId, cashNum = cashNum, coinNum = coinNum });
		SavePurchaseRecords(list);
	}

	public void ErasePurchaseRecord()
	{
		List<PurchaseRecord> list = new List<PurchaseRecord>(purchaseRecordList.list);
		// Every record whose json equals the current payment's is removed, duplicates included;
		// with no match the file is written again unchanged.
		list.RemoveAll(r => r.json == SDKManager.GetInstance().curPayJson);
		SavePurchaseRecords(list);
	}

	private void SavePurchaseRecords(List<PurchaseRecord> list)
	{
		purchaseRecordList.list = list.ToArray();
		// Each save overwrites the whole file with the full list.
		File.WriteAllText(PurchaseRecordPath, JsonUtility.ToJson(purchaseRecordList));
	}

	// The file PurchaseRestoreWindow also writes.
	private string PurchaseRecordPath
	{
		// Depends on the current user_id, so records are kept per player and must be read or
		// written after login has set it.
		get { return Application.persistentDataPath + "/purchase_" + user_id + ".txt"; }
	}

	private string PvpRecordPath
	{
		get { return Application.persistentDataPath + "/pvpRecord.txt"; }
	}

	public void WritePvpRecord()
	{
		// Writes the whole record including its user_id, which JsonToUserData checks at the next
		// login.
		File.WriteAllText(PvpRecordPath, JsonUtility.ToJson(pvpRecord));
	}

	public long GetCoin()
	{
		return coin;
	}

	/// <summary>
	/// isInit true redraws the coin text now; false leaves it to the fly-in animation that follows.
	/// </summary>
	public void SetCoin(long value, bool isInit = false)
	{
		coin = value;
		PlayerPrefs.SetString(PlayerPreferDefine.Coin, coin.ToString());
		// The isInit flag is the message payload.
		UnsafeMsgCenter.Instance.RunListener("Msg_CoinUpdate", isInit);
	}

	public int GetCash()
	{
		return cash;
	}

	public void SetCash(int value, bool isInit = false)
	{
		cash = value;
		PlayerPrefs.SetInt(PlayerPreferDefine.Cash, cash);
		UnsafeMsgCenter.Instance.RunListener("Msg_CashUpdate", isInit);
	}

	public string GetNation()
	{
		return nation;
	}

	public void SetNation(string value)
	{
		nation = value;
		PlayerPrefs.SetString(PlayerPreferDefine.Nation, nation);
		// Unlike the coin and cash messages, this one carries no payload.
		UnsafeMsgCenter.Instance.RunListener("Msg_NationUpdate", null);
	}

	public int GetUnlockHead()
	{
		return unlockHead;
	}

	public void EquipBow(int id)
	{
		// The equip setters only save; they broadcast nothing.
		EquipedBowId = id;
		PlayerPrefs.SetInt(PlayerPreferDefine.EquipBow, id);
	}

	public void EquipArrow(int id)
	{
		EquipedArrowId = id;
		PlayerPrefs.SetInt(PlayerPreferDefine.EquipArrow, id);
	}

	public void EquipSight(int id)
	{
		EquipedSightId = id;
		PlayerPrefs.SetInt(PlayerPreferDefine.EquipSight, id);
	}

	public int GetEquipBow()
	{
		return EquipedBowId;
	}

	public int GetEquipArrow()
	{
		return EquipedArrowId;
	}

	public int GetEquipSight()
	{
		return EquipedSightId;
	}

	public BowLevel GetEquipBowData()
	{
		// Looks up the level row for the equipped id in GameData.
		return GameData.GetInstance().GetBowLevel(EquipedBowId);
	}

	public ArrowLevel GetEquipArrowData()
	{
		return GameData.GetInstance().GetArrowLevel(EquipedArrowId);
	}

	public SightLevel GetEquipSightData()
	{
		return GameData.GetInstance().GetSightLevel(EquipedSightId);
	}

	public int GetAllStar()
	{
		// Sums Star over every unlocked level; 0 when none are unlocked.
		int total = 0;
		foreach (LevelData level in GameData.GetInstance().UnlockLevelDic.Values)
		{
			total += level.Star;
		}
		return total;
	}

	/// <summary>
	/// The special offer pops once for each time the server sets popup.
	/// </summary>
	public bool shouldPopSpecial()
	{
		// Clearing popup on the first true answer makes later calls return false until a login
		// sets it again.
		if (!popup)
		{
			return false;
		}
		popup = false;
		return true;
	}

	public Texture2D GetTexture(string id)
	{
		Texture2D tex;
		// TryGetValue leaves tex null when the id is absent, so callers get null rather than an
		// exception.
		heads.TryGetValue(id, out tex);
		return tex;
	}

	public string GetRankFBName(string id)
	{
		string name;
		return fbNames.TryGetValue(id, out name) ? name : string.Empty;
	}

	public void ClearTextureCacha()
	{
		heads.Clear();
	}

	#region 邮件
	public void ReadEmail(string id)
	{
		// Keeps each id once.
		if (!readEmails.Contains(id))
		{
			readEmails.Add(id);
		}
	}

	public void ClearReadEamilChache()
	{
		readEmails.Clear();
	}

	public int GenarateUnreadEmailNumber()
	{
		int count = 0;
		// inboxData must be set before any mail helper runs; each one reads its list.
		foreach (EmailCellData mail in inboxData.list)
		{
			if (!mail.have_read) count++;
		}
		return count;
	}

	public List<string> GenarateDeletAbleEmail()
	{
		List<string> ids = new List<string>();
		foreach (EmailCellData mail in inboxData.list)
		{
			// Only mails without attachments are offered for deletion; the ones with attachments
			// are those GenarateAllRewardEmail returns.
			if (!mail.have_attachment) ids.Add(mail.id);
		}
		return ids;
	}

	public List<string> GenarateAllRewardEmail()
	{
		List<string> ids = new List<string>();
		foreach (EmailCellData mail in inboxData.list)
		{
			if (mail.have_attachment) ids.Add(mail.id);
		}
		return ids;
	}

	public void DeleteEmail(string id)
	{
		DeleteEmails(new List<string> { id });
	}

	/// <summary>
	/// Removes the mails locally and tells the inbox to drop each cell.
	/// </summary>
	public void DeleteEmails(List<string> ids)
	{
		List<EmailCellData> left = new List<EmailCellData>();
		foreach (EmailCellData mail in inboxData.list)
		{
			// Keeps every mail not listed; the message below goes out for every id given, even one
			// that wasn't in the inbox.
			if (!ids.Contains(mail.id)) left.Add(mail);
		}
		inboxData.list = left.ToArray();
		foreach (string id in ids)
		{
			UnsafeMsgCenter.Instance.RunListener("Msg_EmailDelete", id);
		}
	}

	public void GetEmailReward(string id)
	{
		foreach (EmailCellData mail in inboxData.list)
		{
			if (mail.id == id && mail.have_attachment)
			{
				// The flag is cleared before the reward is added, so claiming the same mail again
				// adds nothing; false leaves the coin text to the fly-in animation.
				mail.have_attachment = false;
				AddRewards(new List<RewardData>(mail.rewards), false);
			}
		}
	}

	/// <summary>
	/// Claims the attachments of every mail that still has them and returns the rewards given.
	/// </summary>
	public List<RewardData> GetAllReward()
	{
		List<RewardData> rewards = new List<RewardData>();
		foreach (EmailCellData mail in inboxData.list)
		{
			if (mail.have_attachment)
			{
				// Mails are cleared as they are collected; with none left the list comes back
				// empty and nothing is added.
				mail.have_attachment = false;
				rewards.AddRange(mail.rewards);
			}
		}
		AddRewards(rewards, true);
		return rewards;
	}

	public void GetAllReward(List<RewardData> rewards)
	{
		// Applies a list given by the caller rather than one gathered from the inbox, redrawing
		// texts at once.
		AddRewards(rewards, true);
	}

	/// <summary>
	/// Item 800 is coins, 900 cash, anything else goes to the item table.
	/// </summary>
	private void AddRewards(List<RewardData> rewards, bool isInit)
	{
		// Items are refreshed once after the loop, not per reward: for 800×500, 900×20 and one
		// other id, coins rise by 500, cash by 20, the item is added and the table refreshes once.
		bool items = false;
		foreach (RewardData r in rewards)
		{
			if (r.item_id == 800)
			{
				// Each coin reward calls SetCoin separately, so two coin rewards save and
				// broadcast twice.
				SetCoin(GetCoin() + r.count, isInit);
			}
			else if (r.item_id == 900)
			{
				SetCash(GetCash() + r.count, isInit);
			}
			else
			{
				GameData.GetInstance().AddItem(r.item_id, r.count);
				items = true;
			}
		}
		if (items)
		{
			GameData.GetInstance().RefreshAndUpdateItemTable();
		}
	}
	#endregion

	[Serializable]
	public class LoginReply
	{
		/// <summary>
		/// JsonUtility matches these fields to the reply's keys by name.
		/// </summary>
		public LoginData data;
	}

	[Serializable]
	public class LoginData
	{
		public string user_id;
		public string user_name;
		public string connection_id;
		public int head;
		public int unlock_head;
		/// <summary>
		/// A long, matching the stored coin total that SetCoin takes.
		/// </summary>
		public long coin;
		public int cash;
		public int bow;
		public int arrow;
		public int sight;
		public string country;
		public int country_cost;
		public int country_count;
		public int unread_emails;
		public bool daily_receive;
		public bool bonus_receive;
		public bool free_spin;
		public int free_match_cool_down;
		public bool share_receive;
		public int share_reward;
		public string normal_deeplink;
		public string challenge_deeplink;
		public bool map_ad;
		public bool rate;
		public bool rate_reward_got;
		public bool popup;
		public int special_time;
		public bool auto_jump_bonus;
		public bool no_tip_jump_shop;
		public bool test_device;
	}
}

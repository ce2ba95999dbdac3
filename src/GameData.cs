using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's config tables (Resources/config/gamedata.json), the level assets, the ProjectConfig asset, and the
/// progress kept on the device: owned items in OwnData's file, unlocked levels as one star digit per level under
/// PlayerPreferDefine.NewLevel (the same string the server keeps).
/// </summary>
public class GameData {

	[Serializable]
	private class Tables
	{
		public Category[] items;
		public BowLevel[] bows;
		public ArrowLevel[] arrows;
		public SightLevel[] sights;
		public CashConfig[] cash;
		public CoinConfig[] coin;
		public PurchaseConfig[] purchase;
		public MatchConfig[] match;
		public StarConfig[] star;
	}

	private static GameData _instance;
	public static GameData GetInstance()
	{
		if (_instance == null)
		{
			_instance = new GameData();
		}
		return _instance;
	}
	public static GameData Instance { get { return GetInstance(); } }

	public Dictionary<int, Category> ItemData = new Dictionary<int, Category>();
	public Dictionary<int, BowLevel> BowLevelDic = new Dictionary<int, BowLevel>();
	public Dictionary<int, ArrowLevel> ArrowLevelDic = new Dictionary<int, ArrowLevel>();
	public Dictionary<int, SightLevel> SightLevelDic = new Dictionary<int, SightLevel>();
	public Dictionary<int, OwnItem> OwnItemDic = new Dictionary<int, OwnItem>();
	public Dictionary<int, CashConfig> CashData = new Dictionary<int, CashConfig>();
	public Dictionary<int, CoinConfig> CoinData = new Dictionary<int, CoinConfig>();
	public Dictionary<string, PurchaseConfig> PurchaseData = new Dictionary<string, PurchaseConfig>();
	public Dictionary<int, MatchConfig> MatchDic = new Dictionary<int, MatchConfig>();
	public Dictionary<int, StarConfig> StarDataDic = new Dictionary<int, StarConfig>();
	public Dictionary<int, LevelInfo> LevelDic = new Dictionary<int, LevelInfo>();
	// Super challenge plays the same level assets; only the mode differs.
	public Dictionary<int, LevelInfo> SuperLevelDic = new Dictionary<int, LevelInfo>();
	public Dictionary<int, LevelData> UnlockLevelDic = new Dictionary<int, LevelData>();

	// Set once the server's level string has been taken (BackgroundDownload); the map then asks no more.
	public bool LevelSync;

	private ProjectConfig config;

	private GameData()
	{
		config = Resources.Load<ProjectConfig>("ProjectConfig");
		Tables t = JsonUtility.FromJson<Tables>(Resources.Load<TextAsset>("config/gamedata").text);
		foreach (Category c in t.items) ItemData[c.id] = c;
		foreach (BowLevel b in t.bows) BowLevelDic[b.id] = b;
		foreach (ArrowLevel a in t.arrows) ArrowLevelDic[a.id] = a;
		foreach (SightLevel s in t.sights) SightLevelDic[s.id] = s;
		foreach (CashConfig c in t.cash) CashData[c.id] = c;
		foreach (CoinConfig c in t.coin) CoinData[c.id] = c;
		foreach (PurchaseConfig p in t.purchase) PurchaseData[p.identifier] = p;
		foreach (MatchConfig m in t.match) MatchDic[m.id] = m;
		foreach (StarConfig s in t.star) StarDataDic[s.id] = s;
		for (int i = 1; i <= ProjectConst.MaxLevels; i++)
		{
			LevelInfo info = Resources.Load<LevelInfo>("levels/level_" + i);
			LevelDic[i] = info;
			SuperLevelDic[i] = info;
		}
		foreach (OwnItem item in OwnData.ReadFromDisk().items) OwnItemDic[item.cate_id] = item;
		ConvertStringToLevels(PlayerPrefs.GetString(PlayerPreferDefine.NewLevel, ""));
	}

	#region items

	/// <summary>
	/// count cards of a category: the first makes it owned at level 1, and every card is experience.
	/// </summary>
	public void AddItem(int id, int count)
	{
		OwnItem item;
		if (OwnItemDic.TryGetValue(id, out item))
		{
			item.exp += count;
		}
		else
		{
			item = new OwnItem();
			item.cate_id = id;
			item.id = id * 100 + 1;
			item.exp = count;
			OwnItemDic[id] = item;
		}
	}

	public void RefreshAndUpdateItemTable()
	{
		OwnData data = new OwnData();
		data.items = new List<OwnItem>(OwnItemDic.Values).ToArray();
		data.WriteToDisk();
	}

	public bool IsEquipUnlock(int id)
	{
		return OwnItemDic.ContainsKey(id);
	}

	// Level row of a category: the owned level, or level 1 while it is locked.
	private int LevelRowId(int id)
	{
		OwnItem item;
		return OwnItemDic.TryGetValue(id, out item) ? item.id : id * 100 + 1;
	}

	public BowLevel GetBowLevel(int id)
	{
		return BowLevelDic[LevelRowId(id)];
	}

	public ArrowLevel GetArrowLevel(int id)
	{
		return ArrowLevelDic[LevelRowId(id)];
	}

	public SightLevel GetSightLevel(int id)
	{
		return SightLevelDic[LevelRowId(id)];
	}

	// Spends the level's experience and moves to the next row; nothing past max_level.
	private void Upgrade(int id, int expToNext)
	{
		OwnItem item = OwnItemDic[id];
		if (item.id % 100 >= ItemData[id].max_level)
		{
			return;
		}
		item.exp -= expToNext;
		item.id++;
		RefreshAndUpdateItemTable();
	}

	public void UpgradeBow(int id)
	{
		Upgrade(id, GetBowLevel(id).exp_to_next);
	}

	public void UpgradeArrow(int id)
	{
		Upgrade(id, GetArrowLevel(id).exp_to_next);
	}

	public void UpgradeSight(int id)
	{
		Upgrade(id, GetSightLevel(id).exp_to_next);
	}

	private int OwnedBetween(int min, int max)
	{
		int n = 0;
		foreach (int id in OwnItemDic.Keys)
		{
			if (id > min && id < max) n++;
		}
		return n;
	}

	public int GetOwneBowNum()
	{
		return OwnedBetween(100, 200);
	}

	public int GetOwneArrowNum()
	{
		return OwnedBetween(200, 300);
	}

	public int GetOwneSightNum()
	{
		return OwnedBetween(300, 400);
	}

	#endregion

	/// <summary>
	/// The store's localized price of a SKU, or the table's dollar price when the store gives none.
	/// </summary>
	public string GetItemPriceLocal(string sku)
	{
		string price = SDKManager.GetSkuPrice(sku);
		if (!string.IsNullOrEmpty(price))
		{
			return price;
		}
		foreach (CashConfig c in CashData.Values)
		{
			if (c.androidId == sku || c.iosId == sku)
			{
				return "$" + c.price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		return string.Empty;
	}

	#region levels

	/// <summary>
	/// One digit per unlocked level, in order: its stars (0-3). Level 1 is always unlocked.
	/// </summary>
	public string localLevelStr
	{
		get
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 1; UnlockLevelDic.ContainsKey(i); i++)
			{
				sb.Append(UnlockLevelDic[i].Star);
			}
			return sb.ToString();
		}
	}

	public bool GetServerNormalLevel
	{
		get { return LevelSync; }
	}

	public void ConvertStringToLevels(string str)
	{
		UnlockLevelDic.Clear();
		for (int i = 0; i < str.Length; i++)
		{
			LevelData data = new LevelData(i + 1, 0, 0);
			data.Star = str[i] - '0';
			UnlockLevelDic[i + 1] = data;
		}
		if (!UnlockLevelDic.ContainsKey(1))
		{
			UnlockLevelDic[1] = new LevelData(1, 0, 0);
		}
	}

	public void WriteLevel2Local()
	{
		PlayerPrefs.SetString(PlayerPreferDefine.NewLevel, localLevelStr);
		PlayerPrefs.Save();
	}

	public LevelData GetLevelData(int level)
	{
		return UnlockLevelDic[level];
	}

	public bool IsLevelUnlock(int level)
	{
		return UnlockLevelDic.ContainsKey(level);
	}

	// Only the level after the newest one can be unlocked.
	public void UnlockLevel(int level)
	{
		if (level != GetNewstLevel() + 1)
		{
			return;
		}
		UnlockLevelDic[level] = new LevelData(level, 0, 0);
		WriteLevel2Local();
	}

	public void ChangeLevelInfo(LevelData data)
	{
		UnlockLevelDic[data.levelId] = data;
		WriteLevel2Local();
	}

	public static int GetNewstLevel()
	{
		return GetInstance().UnlockLevelDic.Count;
	}

	#endregion

	/// <summary>
	/// I2 term of a task type: 1 total rings, 2 hits of 9 or more, 3 hits of 10 or more, 4 bullseyes.
	/// </summary>
	public string GetTaskDesc(int type)
	{
		string term;
		switch (type)
		{
			case 2: term = "Hits of 9 or more"; break;
			case 3: term = "Hits of 10 or more"; break;
			case 4: term = "Bullseyes"; break;
			default: term = "Total rings"; break;
		}
		return I2.Loc.LocalizationManager.GetTermTranslation(term);
	}

	/// <summary>
	/// Folder under score/ of the images that carry words, by the language's name.
	/// </summary>
	public static string GetLanguageImageString(string language)
	{
		switch (language.ToLower())
		{
			case "chinese": return "zh";
			case "chinese (traditional)": return "tw";
			case "french": return "fr";
			case "german": return "de";
			case "italian": return "it";
			case "japanese": return "ja";
			case "korean": return "ko";
			case "portuguese": return "pt";
			case "spanish": return "es";
			case "turkish": return "tr";
			default: return "en";
		}
	}

	public AppChannel GetChannel()
	{
		return config.GetChannel();
	}

	public string GetVersionName()
	{
		return config.GetVersionName();
	}

	public string GetVersionCompareStr()
	{
		return config.GetVersionCompareStr();
	}
}

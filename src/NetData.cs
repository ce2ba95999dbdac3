using System;

// The "data" parts of the server replies (see NetCondoms.cs), read by JsonUtility unless said.
// item_id 800 is coins and 900 cash; other item ids are item table ids.

[Serializable]
public class RewardData
{
    public int item_id;
    public int count;
}

[Serializable]
public class VertificationData
{
    public string code;
}

[Serializable]
public class CoinShopData
{
    public int current_coin;
    public int current_cash;
}

[Serializable]
public class EquipData
{
    public long current_coin;
}

[Serializable]
public class OpenBoxOneCard
{
    public int id;
    public int count;
    public bool first_get;
}

[Serializable]
public class OpenBoxReward
{
    public int coin;
    public int cash;
    public OpenBoxOneCard[] cards;
}

/// <summary>
/// A chest opened; also the star-reward reply. reset_time is the seconds until the free box refills.
/// </summary>
[Serializable]
public class OpenBoxData
{
    public int current_cash;
    public float reset_time;
    public OpenBoxReward reward;
}

[Serializable]
public class FreeBoxData
{
    public int count;
    public int progress;
    public float reset_time;
}

/// <summary>
/// A match chest in a slot. coolDown is seconds left; start_at is empty while its timer is not started.
/// </summary>
[Serializable]
public class PvpBoxData
{
    public int position;
    public int quality;
    public string name;
    public string coin;
    public int total;
    public float coolDown;
    public string start_at;
}

[Serializable]
public class BoxInfoData
{
    public FreeBoxData free_box;
    public FreeBoxData major_box_box;
    public PvpBoxData[] box;
}

[Serializable]
public class CoolDownData
{
    public float coolDown;
}

[Serializable]
public class BonusData
{
    public bool receive;
    public int reset_time;
    public int free_coin;
    public int video_coin;
    public int video_cash;
    public int current_coin;
    public int current_cash;
    public bool video_box_receive;
    public int video_box_target;
    public int video_box_quality;
    public int video_box_item_id;
    public int video_box_coin;
    public int video_box_cash;
}

[Serializable]
public class DailyData
{
    public bool receive;
    public int receive_days;
    public RewardData[] list;
}

[Serializable]
public class DailyRewardData
{
    public RewardData reward;
}

[Serializable]
public class LuckyWheelData
{
    public int cost;
    public int video_time;
    public int resource_id;
    public RewardData[] lists;
    public int super_cost;
    public int super_resource_id;
    public RewardData[] super_lists;
}

[Serializable]
public class LuckyWheelResultData
{
    public int index;
    public RewardData reward;
    public int current_coin;
    public int current_cash;
    public int cost_cash;
}

[Serializable]
public class StarLevelData
{
    public bool claimed;
}

[Serializable]
public class StarData
{
    public int star;
    public StarLevelData[] levels;
}

[Serializable]
public class EntryData
{
    public int id;
    public string name;
    public int fee;
    public int price;
}

[Serializable]
public class PvpRewardData
{
    public int current_coin;
    public int current_cash;
    public int video_coin;
    public int box_id;
    public int box_quality;
    public int box_count;
    public int cost_cash;
    public bool popup;
    public int special_time;
}

/// <summary>
/// A store offer (after a lost match, or the hot offers); price is a decimal string, frame the 1-based frame.
/// </summary>
[Serializable]
public class LoseGiftData
{
    public bool popup;
    public string identifier;
    public int item_id;
    public string price;
    public string original_price;
    public string discount;
    public int frame;
}

[Serializable]
public class SpecialData
{
    public string identifier;
    public int item_id;
    public string price;
    public string original_price;
    public string discount;
    public int frame;
}

[Serializable]
public class SpecialDataList
{
    public SpecialData[] list;
}

[Serializable]
public class CashShopData
{
    public bool is_double;
}

[Serializable]
public class ShopCardsData
{
    public int id;
    public int cost_cash;
    public string gold;
    public string total;
    public int rare;
    public int legend;
}

/// <summary>
/// Read with LitJson (HalloweenBoxWrapper): ints only.
/// </summary>
[Serializable]
public class HalloweenBoxData
{
    public int id;
    public int frame;
    public int diff;
    public int discount;
    public int gold;
    public int cost_cash;
    public int cost_cash_5;
}

[Serializable]
public class HalloweenBoxList
{
    public HalloweenBoxData[] list;
}

/// <summary>
/// item_id starts with the item table id (its first three characters).
/// </summary>
[Serializable]
public class RandomBoxData
{
    public string item_id;
    public int cost;
    public string coin;
}

[Serializable]
public class RandomGiftData
{
    public bool day_active;
    public RandomBoxData day_active_chest;
}

[Serializable]
public class CareerData
{
    public bool empty;
    public string guest_id;
    public string record;
    public string rate;
    public int ten_point;
    public string best_shoot_off;
    public int two_round_won;
    public int weekly_win;
    public int bow;
    public int arrow;
    public int sight;
    public int cost_cash;
}

[Serializable]
public class RankCellData
{
    public string user_id;
    public string user_name;
    public string name;
    public string facebook_id;
    public int head_id;
    public string head_url;
    public string country;
    public string rank;
    public int gold;
}

/// <summary>
/// reset_time is the seconds until the weekly reset, as a string.
/// </summary>
[Serializable]
public class RankData
{
    public int current_rank;
    public int gold;
    public RankCellData[] week;
    public int last_rank;
    public int last_gold;
    public RankCellData[] last_week;
    public int[] reward;
    public string reset_time;
}

[Serializable]
public class EmailCellData
{
    public string id;
    public string title;
    public string sender;
    public string content;
    public string send_date;
    public string expiry_date;
    public bool have_read;
    public bool have_attachment;
    public RewardData[] rewards;
    public bool have_link;
    public int link_type;
    public string link_url;
    public string link_show;
}

[Serializable]
public class EmailListData
{
    public EmailCellData[] list;
}

[Serializable]
public class NationCountry
{
    public string name;
    public int count;
    public int cost;
}

[Serializable]
public class NationData
{
    public int coin;
    public int cash;
    public NationCountry country;
}

[Serializable]
public class AnnouncementData
{
    public bool show_announcement;
    public bool stop_server;
    public string content;
}

[Serializable]
public class CDKeyData
{
    public RewardData[] list;
}

/// <summary>
/// One past challenge of the player (read with LitJson); result is 1 win, 2 draw, 0 loss and score "self:opp".
/// </summary>
[Serializable]
public class ChallengeRecord
{
    public string opp_name;
    public int result;
    public string score;
    public string time;
}

[Serializable]
public class ChallengeRecordList
{
    public int total;
    public string win;
    public string lose;
    public string drawn;
    public ChallengeRecord[] info;
}

[Serializable]
public class FBInfo
{
    public string id;
    public string name;
}

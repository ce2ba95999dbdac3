/*
 * Each reply class adds a typed data field to the code and success strings inherited from
 * NetBaseData, so one parse gives both the status and the payload. JsonUtility fills these fields
 * only when their names match the reply's JSON keys. A caller may parse just the NetBaseData part
 * to test code against "200", as SpecialGiftPanel.OnCashSuccess does.
 */
using System;

// Server replies: the envelope (code, success) with their "data".

[Serializable]
public class VertificationCondom : NetBaseData
{
    public VertificationData data;
}

[Serializable]
public class CoinShopCondom : NetBaseData
{
    public CoinShopData data;
}

[Serializable]
public class EquipCondom : NetBaseData
{
    public EquipData data;
}

/// <summary>
/// There is no data field here, so the reply is judged by code and success alone.
/// </summary>
[Serializable]
public class EquipChangeCondom : NetBaseData
{
}

[Serializable]
public class OpenBoxCondom : NetBaseData
{
    public OpenBoxData data;
}

/// <summary>
/// This reuses OpenBoxData, the chest-opening payload, for star rewards.
/// </summary>
[Serializable]
public class StarRewardCondom : NetBaseData
{
    public OpenBoxData data;
}

[Serializable]
public class BoxDataCondom : NetBaseData
{
    public BoxInfoData data;
}

[Serializable]
public class CoolDownDataCondom : NetBaseData
{
    public CoolDownData data;
}

[Serializable]
public class BonusCondom : NetBaseData
{
    public BonusData data;
}

[Serializable]
public class DailyCondom : NetBaseData
{
    public DailyData data;
}

[Serializable]
public class DailyRewardCondom : NetBaseData
{
    public DailyRewardData data;
}

[Serializable]
public class LuckyWheelCondom : NetBaseData
{
    public LuckyWheelData data;
}

[Serializable]
public class LuckyWheelResultDataCondom : NetBaseData
{
    public LuckyWheelResultData data;
}

[Serializable]
public class StarInfoCondom : NetBaseData
{
    public StarData data;
}

/// <summary>
/// Here data is a plain string rather than an object.
/// </summary>
[Serializable]
public class LevelCondom : NetBaseData
{
    public string data;
}

/// <summary>
/// The reply's data is a JSON array of entries. Holding it as a field of the envelope lets
/// JsonUtility read it, since that parser does not accept an array at the top level.
/// </summary>
[Serializable]
public class EntryCondom : NetBaseData
{
    public EntryData[] data;
}

[Serializable]
public class PvpCondom : NetBaseData
{
    public PvpData data;
}

[Serializable]
public class PvpRewardCondom : NetBaseData
{
    public PvpRewardData data;
}

[Serializable]
public class LoseGiftCondom : NetBaseData
{
    public LoseGiftData data;
}

/// <summary>
/// The offers sit one level deeper, in SpecialDataList.list, not directly under data.
/// </summary>
[Serializable]
public class SpecialCondom : NetBaseData
{
    public SpecialDataList data;
}

[Serializable]
public class CashShopCondom : NetBaseData
{
    public CashShopData[] data;
}

[Serializable]
public class ShopCardsCondom : NetBaseData
{
    public ShopCardsData[] data;
}

[Serializable]
public class RandomGiftCondom : NetBaseData
{
    public RandomGiftData data;
}

[Serializable]
public class CareerCondom : NetBaseData
{
    public CareerData data;
}

[Serializable]
public class RankCondom : NetBaseData
{
    public RankData data;
}

[Serializable]
public class EmailCondom : NetBaseData
{
    public EmailListData data;
}

[Serializable]
public class NationCondom : NetBaseData
{
    public NationData data;
}

[Serializable]
public class VersionCondom : NetBaseData
{
    public VersionData data;
}

[Serializable]
public class AnnouncementCondom : NetBaseData
{
    public AnnouncementData data;
}

[Serializable]
public class CDKeyWrapper : NetBaseData
{
    public CDKeyData data;
}

/// <summary>
/// Read with LitJson.
/// </summary>
[Serializable]
public class HalloweenBoxWrapper : NetBaseData
{
    public HalloweenBoxList data;
}

/// <summary>
/// Read with LitJson.
/// </summary>
[Serializable]
public class ChallengeRecordWrapper : NetBaseData
{
    public ChallengeRecordList data;
}

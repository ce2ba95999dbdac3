using System;

// Rows of the shop tables (GameData.CashData, CoinData, PurchaseData).

[Serializable]
public class CashConfig
{
    public int id;
    public string androidId;
    public string iosId;
    public string product_name;
    public string product_desc;
    public double price;
    public int realNum;
    public string hot;
}

[Serializable]
public class CoinConfig
{
    public int id;
    public int price;
    public int realNum;
    public string desc;
}

/// <summary>
/// Sent whole as JSON to the LORROFEN pay call (SDKManager.Buy), with OwnCash and order filled in.
/// </summary>
[Serializable]
public class PurchaseConfig
{
    public string identifier;
    public string price;
    public string OwnCash;
    public string order;
}

/*
 * Drives the equip page and the shop through scripted taps, then checks coins, cash, items and
 * printed screens. WithBow102 gives the player cards of bow 102 both on the server's player and in
 * the game's local item table. Purchases covered are a card pack, an event chest, coins bought
 * with cash, and store cash packs whose payment fails or whose receipt the server refuses. Later
 * tests cover a receipt left from an unfinished purchase and the hot sale shown after the daily
 * reward.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopJobsTests
{
    const string Bow = "HomeWindow/EquipPage/bowPanel/unlockPanel/";

    // The player also holds two cards of bow 102 (owned, enough to upgrade), on the phone and on the server.
    static Player WithBow102(string data)
    {
        Player p = InProc.NewPlayer(data);
        // After an upgrade the pair reads {2, 0} alongside level 2, so the first entry follows the
        // level and the second the cards held.
        p.Items[102] = new[] { 1, 2 };
        GameData.GetInstance().AddItem(102, 2);
        GameData.GetInstance().RefreshAndUpdateItemTable();
        return p;
    }

    [Fact]
    public void UseAndUpgradeABowOnTheEquipPage()
    {
        string data = GameRun.NewData();
        Player p = WithBow102(data);
        // Drags the bow list to bring bow 102 into view, uses it and upgrades it, closes the
        // upgrade window, then switches to the owned list.
        string o = GameRun.Play(data, "wait 5", "click HomeWindow/EquipToggle", "drag HomeWindow/EquipPage/bowPanel/allPageview -200", "click " + Bow + "btnUse", "wait 1",
            "click " + Bow + "upgradeBtn", "wait 1", "click UpgradeBowWindow/upgrade", "wait 1", "screen", "wait 3", "click UpgradeBowWindow/close", "wait 1", "screen",
            "click HomeWindow/EquipPage/ownToggle", "wait 1", "screen");
        Assert.Equal(102, p.Bow);
        // The upgrade spends both cards and 20 coins, taking the level from 1 to 2.
        Assert.Equal(new[] { 2, 0 }, p.Items[102]);
        Assert.Equal(1000 - 20, p.Coin);
        Assert.Contains("bowPanel/itemName = Ash Bow", o);
        Assert.Contains(Bow + "level = 2", o);
        Assert.DoesNotContain("UpgradeBow", o.Substring(o.LastIndexOf("windows:")).Split('\n')[0]);
        // In the owned list bow 102 is the second cell.
        Assert.Contains("bowPanel/ownedPageview/m_Content/EquipShopItemCell(Clone)#2/itemName = Ash Bow", o);
        Assert.DoesNotContain("error:", o);
    }

    [Fact]
    public void ALockedBowShowsNoLevel()
    {
        string data = GameRun.NewData();
        InProc.NewPlayer(data);
        string o = GameRun.Play(data, "wait 5", "click HomeWindow/EquipToggle", "drag HomeWindow/EquipPage/bowPanel/allPageview -200", "screen");
        Assert.Contains("bowPanel/lockPanel/btnGet", o);
        // A locked bow offers btnGet, and the last screen prints no level value.
        Assert.DoesNotContain("level =", o.Substring(o.LastIndexOf("windows:")));
    }

    [Fact]
    public void UpgradeWithTooFewCoinsOpensGotoCoinShopWhoseVideoPaysForIt()
    {
        string data = GameRun.NewData();
        Player p = WithBow102(data);
        // 10 coins is below the 20 the upgrade costs.
        p.Coin = 10;
        string[] upgrade = { "click " + Bow + "upgradeBtn", "wait 1", "click UpgradeBowWindow/upgrade", "wait 1", "screen" };
        // Tries the upgrade, watches GotoCoinShop's video, then runs the same upgrade steps again.
        string o = GameRun.Play(data, new[] { "wait 5", "click HomeWindow/EquipToggle", "drag HomeWindow/EquipPage/bowPanel/allPageview -200" }
            .Concat(upgrade).Concat(new[] { "click GotoCoinShopWindow/video", "wait 3" }).Concat(upgrade).ToArray());
        Assert.Contains("windows: GotoCoinShop", o);
        Assert.Equal(new[] { 2, 0 }, p.Items[102]); // the video's coins paid for the upgrade
        // 10 coins plus 200 from the video, minus 20 for the upgrade.
        Assert.Equal(10 + 200 - 20, p.Coin);
    }

    [Fact]
    public void BuyingACardPackSpendsCashAndOpensTheBox()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        p.Cash = 100;
        int items = p.Items.Count;
        string o = GameRun.Play(data, "wait 5", "click HomeWindow/ShopToggle", "wait 1", "click HomeWindow/ShopPage/CardsPanel/cards_0", "wait 1",
            "click PackInfoWindow/open", "wait 2", "screen");
        // The first card pack costs 60 of the 100 cash.
        Assert.Equal(40, p.Cash);
        Assert.Contains("windows: OpenBox", o);
        Assert.True(p.Items.Count > items);
    }

    [Fact]
    public void BuyingAnEventChestSpendsCashAndOpensTheBox()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        p.Cash = 200;
        int items = p.Items.Count;
        // The daily reward pop-up is closed before going to the shop.
        string o = GameRun.Play(data, "wait 5", "click AllBonusWindow/close", "wait 1", "click HomeWindow/ShopToggle", "wait 1",
            "click HomeWindow/ShopPage/HalloweenBoxPanel/card", "wait 1", "click HalloweenPackInfoWindow/open", "wait 2", "screen");
        Assert.Equal(200 - 120 + 5, p.Cash); // the chest's box (quality 3) holds 5 cash
        // The chest also adds 270 coins.
        Assert.Equal(1000 + 270, p.Coin);
        Assert.Contains("windows: OpenBox", o);
        Assert.True(p.Items.Count > items);
    }

    [Fact]
    public void BuyingCoinsWithCash()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        string o = GameRun.Play(data, "wait 5", "click HomeWindow/ShopToggle", "wait 1", "click HomeWindow/ShopPage/CoinPanel/root/cell_1", "wait 0.1", "screen");
        // The second coin cell trades 20 cash for 1000 coins and shows AddCurrency.
        Assert.Equal(50 - 20, p.Cash);
        Assert.Equal(1000 + 1000, p.Coin);
        Assert.Contains("windows: AddCurrency", o);
    }

    [Fact]
    public void AnUnpaidStorePurchaseAddsNothingAndCanBeTriedAgain()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        // The store purchase fails, its prompt is closed, and the same purchase is tried again.
        string o = GameRun.Play(data, "wait 5", "click HomeWindow/ShopToggle", "wait 1", "click HomeWindow/ShopPage/CashPanel/root/cell_1", "wait 1", "screen",
            "click TipsSingleButtonWindow/btn", "wait 1", "click HomeWindow/ShopPage/CashPanel/root/cell_1", "wait 1", "screen");
        // Splitting on the message counts how often it appears: twice, and cash stays at 50.
        Assert.Equal(2, o.Split("Purchase failed!").Length - 1);
        Assert.Equal(50, p.Cash);
    }

    [Fact]
    public void APaidReceiptIsRefusedByTheServerAndTheErrorShown()
    {
        Player p = InProc.NewPlayer(GameRun.NewData());
        // Runs a GameHost directly so the paid flag can be set only around the purchase click.
        InProc.Restart();
        var host = new GameHost();
        host.Start();
        foreach (string c in new[] { "wait 5", "click HomeWindow/ShopToggle", "wait 1" }) host.Execute(c);
        // The flag makes the purchase count as paid; finally clears it even if a step throws, so
        // later tests start without it.
        AndroidShell.PaidForTest = true;
        try { host.Execute("click HomeWindow/ShopPage/CashPanel/root/cell_1"); host.Execute("wait 8"); }
        finally { AndroidShell.PaidForTest = false; }
        // The server refuses the receipt, the error is shown and no cash is added.
        Assert.Contains("Verification failed", host.Screen());
        Assert.Equal(50, p.Cash);
    }

    [Fact]
    public void AReceiptLeftFromAnUnfinishedPurchaseIsSentAgainAtLoginAndDroppedWhenRefused()
    {
        string data = GameRun.NewData();
        InProc.NewPlayer(data);
        string file = System.IO.Path.Combine(data, "purchase_" + UserData.GetInstance().user_id + ".txt");
        // Writes a saved receipt for a cash purchase into the per-user purchase file before
        // launch.
        System.IO.File.WriteAllText(file, "{\"list\":[{\"user_id\":\"" + UserData.GetInstance().user_id + "\",\"identifier\":\"cash_1\",\"json\":\"{}\",\"cashNum\":100}]}");
        string o = GameRun.Play(data, "wait 5", "screen");
        Assert.DoesNotContain("PurchaseRestore", o.Substring(o.LastIndexOf("windows:")));
        // At login the receipt is sent again; once it is refused no restore window stays open and
        // the list is emptied.
        Assert.Contains("\"list\":[]", System.IO.File.ReadAllText(file));
    }

    [Fact]
    public void TheHotSalePopsAfterTheDailyRewardAtTheDaysFirstLoginOnly()
    {
        string data = GameRun.PastTutorial();
        string[] home = { "wait 5", "click AllBonusWindow/close", "wait 3", "screen" };
        // The day's first launch shows the hot sale, at 50% off, over Home after the daily reward
        // is closed.
        string o = GameRun.Play(data, home);
        Assert.Contains("windows: SpecialHotSaleWindow Home", o);
        Assert.Contains("SpecialHotSaleWindowWindow/panel/off = 50%", o);
        // A second launch on the same day shows RandomGift instead of the hot sale.
        o = GameRun.Play(data, home);
        Assert.StartsWith("windows: RandomGift Home Top Bg", o.Substring(o.LastIndexOf("windows:")));
    }
}

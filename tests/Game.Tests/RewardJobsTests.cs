/*
 * Checks the rewards reached from Home by scripting taps through GameRun and comparing printed
 * screens with the player's coin, cash, items and day markers. These cover free and slot chests,
 * the daily reward, bonus videos, the video task chest, the lucky and super wheels, and the random
 * gift of the day. Most tests go through Play, which makes a fresh folder and player and runs one
 * script. Tests that change the player before launch, or launch twice, build their own folder.
 * Many scripts first close AllBonus and RandomGift, which pop up over Home at login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RewardJobsTests
{

    // The daily reward pops over Home at login until it is claimed; the player closes it.
    const string Close = "click AllBonusWindow/close";

    /// <summary>
    /// Returns the script output and passes the player out, so a test can read its record after the
    /// run.
    /// </summary>
    static string Play(out Player p, params string[] commands)
    {
        string data = GameRun.NewData();
        p = InProc.NewPlayer(data);
        return GameRun.Play(data, commands);
    }

    [Fact]
    public void FreeChestOpensWithItsCardsAndWaitsForItsReset()
    {
        // Opens the free chest and taps through its cards, then taps the free button again after
        // the chest has been collected.
        string o = Play(out Player p, "wait 5", Close, "wait 1", "click RandomGiftWindow/close", "wait 1", "click HomeWindow/MatchPage/cardsPanel/freeBtn", "wait 2", "click OpenBoxWindow/shadow", "wait 20", "screen",
            "click OpenBoxWindow/Ok", "wait 1", "click HomeWindow/MatchPage/cardsPanel/freeBtn", "wait 2", "screen");
        Assert.Contains("windows: OpenBox Home", o);
        Assert.Matches(@"OpenBoxWindow/cardRoot/posPrefab\(Clone\)(#\d+)?/equipPrefab\(Clone\)/num = x", o);
        // Once opened, the free chest counts down from just under four hours.
        Assert.Contains("cardsPanel/freeTimeTxt = NEXT: 03:59", o);
        Assert.StartsWith("windows: Home Top Bg", o.Substring(o.LastIndexOf("windows:")));
        // The chest's coins raise the total above the starting 1000, and the top bar shows that
        // total with thousands separators.
        Assert.True(p.Coin > 1000);
        Assert.Contains($"TopWindow/coin = {p.Coin:N0}", o.Substring(o.LastIndexOf("windows:")));
        Assert.Equal(0, p.FreeBoxCount);
    }

    [Fact]
    public void SlotChestStartsItsTimerIsShortenedByAVideoAndOpensForCash()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        // Places a quality 3 chest with an eight-hour timer in the first slot before launch.
        p.Slots[0] = new Box { Id = 900, Quality = 3, Field = 1, Total = 20, Coin = 50, Duration = 8 * 3600 };
        string o = GameRun.Play(data, "wait 5", Close, "wait 1", "click RandomGiftWindow/close", "wait 1", "click HomeWindow/MatchPage/cardsPanel/slots_0", "wait 1", "click SlotsInfoWindow/UnlockBtnObj", "wait 2", "screen",
            "click HomeWindow/MatchPage/cardsPanel/slots_0", "wait 1", "click SlotsInfoWindow/videoObj/video", "wait 3", "screen",
            "click SlotsInfoWindow/OpenBtnObj", "wait 3", "screen");
        // Just after unlocking the timer reads 07:59:5x and after one video 06:59:5x, so the video
        // takes off one hour.
        Assert.Contains("SlotsInfoWindow/timeTxt = 07:59:5", o);
        Assert.Contains("SlotsInfoWindow/timeTxt = 06:59:5", o);
        Assert.Contains("windows: OpenBox Home", o);
        Assert.Null(p.Slots[0]);
        // Opening before the timer ends costs 42 cash and the chest adds 5: 50 − 42 + 5 = 13,
        // saved in prefs under ints as well.
        Assert.Equal(50 - 42 + 5, p.Cash);
        Assert.Equal(p.Cash, (int)GameRun.Prefs(data)["ints"]["cash"]);
        // The chest's 50 coins are added to the starting 1000.
        Assert.Equal(1050, p.Coin);
    }

    [Fact]
    public void DailyRewardIsClaimedOnceADay()
    {
        // After claiming, the button is off, so the handler is called directly; that second call
        // only shows the already-claimed prompt.
        string o = Play(out Player p, "wait 5", "click HomeWindow/MatchPage/leftPanel/spineBonus", "wait 2", "click AllBonusWindow/dailyToggle",
            "click AllBonusWindow/dailyPanel/btnGet", "wait 3", "screen", "call DailyWindow.OnClickObtain", "wait 2", "screen");
        Assert.Contains("button AllBonusWindow/dailyPanel/btnGet (off)", o);
        Assert.Contains("TipsDoubleButtonWindow/contentTxt = You already claimed this!", o);
        // One plain claim adds 100 coins: 1000 becomes 1100.
        Assert.Equal(1100, p.Coin);
    }

    [Fact]
    public void DailyRewardAfterAVideoIsDoubled()
    {
        Play(out Player p, "wait 5", "click HomeWindow/MatchPage/leftPanel/spineBonus", "wait 2", "click AllBonusWindow/dailyToggle",
            "click AllBonusWindow/dailyPanel/buttonVideo", "wait 3");
        Assert.True(p.DailyClaimed);
        // Claiming through the video pays 200, twice the plain 100, and marks the day as claimed.
        Assert.Equal(1200, p.Coin);
    }

    [Fact]
    public void FreeCoinsVideoCoinsAndVideoCashAddOnTheBonusPage()
    {
        // Takes free coins, video coins and video cash once each, then calls the free handler
        // again to reach the already-claimed path.
        string o = Play(out Player p, "wait 5", "click HomeWindow/MatchPage/leftPanel/spineBonus", "wait 2", "click AllBonusWindow/bonusPanel/freeBtn", "wait 3",
            "click AllBonusWindow/bonusPanel/vvedioBtn", "wait 3", "click AllBonusWindow/bonusPanel/vvedioBtnCash", "wait 3", "screen",
            "call BonusWindow.OnClickFree", "wait 3", "screen");
        // After the free claim the button counts down from just under four hours.
        Assert.Contains("AllBonusWindow/bonusPanel/freeTime = 03:59:", o);
        Assert.Contains("TipsSingleButtonWindow/contentTxt = You already claimed this!", o);
        Assert.Contains("TopWindow/coin = 1,300", o.Substring(o.LastIndexOf("windows:")));
        Assert.Contains("TopWindow/cash = 52", o.Substring(o.LastIndexOf("windows:")));
        Assert.Contains("AllBonusWindow/bonusPanel/vedioNumCash = 2", o);
        // Free coins add 100 and the coin video 200, giving 1300; the cash video lifts cash from
        // 50 to 52.
        Assert.Equal(1000 + 100 + 200, p.Coin);
        Assert.Equal(52, p.Cash);
    }

    [Fact]
    public void VideoTaskChestOpensAtTheDaysGoal()
    {
        // Opens the video task first to see 0/5, watches five coin videos on the bonus page, then
        // reopens the task and opens its chest.
        var c = new List<string> { "wait 5", "click HomeWindow/MatchPage/leftPanel/spineBonus", "wait 2", "click AllBonusWindow/bonusPanel/VideoBoxImg", "wait 1", "screen",
            "click VideoTaskWindow/close", "wait 1" };
        for (int i = 0; i < 5; i++) c.AddRange(new[] { "click AllBonusWindow/bonusPanel/vvedioBtn", "wait 3" });
        c.AddRange(new[] { "click AllBonusWindow/bonusPanel/VideoBoxImg", "wait 1", "screen", "click VideoTaskWindow/OpenObj", "wait 3", "screen" });
        string o = Play(out Player p, c.ToArray());
        Assert.Contains("VideoTaskWindow/VideoBoxProgressTxt = 0/5", o);
        Assert.Contains("VideoTaskWindow/VideoBoxProgressTxt = 5/5", o);
        Assert.Contains("windows: OpenBox AllBonus", o);
        // Taking the chest records today's day index against it.
        Assert.Equal(p.DayIndex, p.VideoBoxDay);
    }

    [Fact]
    public void LuckyWheelSpinAddsTheRewardTheServerDrewAndTheWheelIsLeft()
    {
        string o = Play(out Player p, "wait 5", "click HomeWindow/MatchPage/rightPanel/spineWheel", "wait 2", "click LuckyWheelWindow/btnSpin", "wait 12", "screen",
            "click LuckyWheelWindow/btnClose", "wait 2", "screen");
        // A spin stores today's UTC date as the spin day.
        Assert.Equal(DateTime.UtcNow.Date, p.SpinDay);
        // The prize is drawn by the server, so any gain is accepted: more coins, more cash, or
        // item counts summing above 3.
        Assert.True(p.Coin > 1000 || p.Cash > 50 || p.Items.Values.Sum(v => v[1]) > 3);
        // None of the screens, all printed after the spin, lists the spin button.
        Assert.DoesNotContain("button LuckyWheelWindow/btnSpin", o);
        // The first line of the last screen must not name LuckyWheel, so closing left the wheel.
        Assert.DoesNotContain("LuckyWheel", o.Substring(o.LastIndexOf("windows:")).Split('\n')[0]);
    }

    [Fact]
    public void LuckyWheelVideoSpinIsTakenThenTheSuperWheelFollows()
    {
        // Spins once, clicks the video spin after the wheel stops, then prints a screen every
        // second for 14 seconds.
        var c = new List<string> { "wait 5", "click HomeWindow/MatchPage/rightPanel/spineWheel", "wait 2", "click LuckyWheelWindow/btnSpin", "wait 2", "screen", "wait 12", "click LuckyWheelWindow/btnVideo" };
        for (int i = 0; i < 14; i++) c.AddRange(new[] { "wait 1", "screen" });
        string o = Play(out Player p, c.ToArray());
        // Only output before the video click is searched: the video button does not appear there,
        // and the SuperWheel window shows up later.
        Assert.DoesNotContain("button LuckyWheelWindow/btnVideo", o.Remove(o.IndexOf("clicked LuckyWheelWindow/btnVideo")));
        Assert.Contains("windows: SuperWheel", o);
        // After the video spin the next one is set in the future.
        Assert.True(p.VideoSpinAt > DateTime.UtcNow);
    }

    [Fact]
    public void SuperWheelSpendsCashAndWithTooLittleOpensGotoCashShop()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        string[] spin = { "wait 5", "click HomeWindow/MatchPage/rightPanel/spineWheel", "wait 2", "click LuckyWheelWindow/btnSuper", "wait 2", "click SuperWheelWindow/btnSpin", "wait 12", "screen" };
        // With 40 cash the super spin opens GotoCashShop over the wheel and takes nothing.
        p.Cash = 40;
        Assert.Contains("windows: GotoCashShop SuperWheel", GameRun.Play(data, spin));
        Assert.Equal(40, p.Cash);
        // With 60 cash a spin that wins no cash leaves 10; the card count is kept to detect a card
        // prize.
        p.Cash = 60;
        int cards = p.Items.Values.Sum(v => v[1]);
        Assert.Contains("windows: SuperWheel", GameRun.Play(data, spin));
        // Cash of 10 means the prize was coins or cards. Otherwise the prize was cash, so
        // SuperWheel must hold 900 paired with cash minus 10.
        Assert.True(p.Cash == 10 ? p.Coin > 1000 || p.Items.Values.Sum(v => v[1]) > cards : p.SuperWheel.Contains((900, p.Cash - 10)));
    }

    [Fact]
    public void RandomGiftOfTheDayOpensForCash()
    {
        // Closing the daily reward leaves the random gift on top, and its open button is then
        // tapped.
        string o = Play(out Player p, "wait 5", Close, "wait 2", "screen", "click RandomGiftWindow/OpenBtnObj", "wait 3", "screen");
        Assert.Contains("windows: RandomGift Home", o);
        Assert.Contains("windows: OpenBox", o);
        Assert.Equal(p.DayIndex, p.DayChestDay);
        // Opening costs 10 cash per quality, and qualities 3 and 4 return 5 and 20: at quality 3
        // cash ends at 50 − 30 + 5 = 25.
        Assert.Equal(50 - 10 * p.DayChestQuality + new[] { 0, 0, 0, 5, 20 }[p.DayChestQuality], p.Cash);
    }
}

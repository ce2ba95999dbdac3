/*
 * These tests drive the game with scripted text commands (wait, click, touch, screen) through
 * GameRun.Play, then check its printed screen snapshots and the saved state. Each test first makes
 * fresh data with GameRun.NewData and registers a player on it with InProc.NewPlayer. Any player
 * fields are set before Play, and the same Player is read afterwards to see what play changed.
 * Scripts join the route to level 1 with shot sequences built by the helpers below.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelJobsTests
{
    // Home → Single → level 1 on the map → Play, then wait for the intro.
    static readonly string[] ToLevel1 = { "wait 5", "click HomeWindow/MatchPage/page/m_Content/page_0/btnSingle", "wait 3", "click MapWindow/root/levelPrefab(Clone)", "wait 1", "click LevelInfoWindow/play", "wait 8" };

    // One arrow: press, wait for the draw and zoom, drag dx pixels sideways (moves frames of it) and release.
    static string[] Shot(int dx = 0, int moves = 0) =>
        new[] { "touch down 500 900", "wait 2.5" }.Concat(Enumerable.Repeat("touch move " + (500 + dx) + " 900", moves))
            .Concat(new[] { "touch up " + (500 + dx) + " 900", "wait 6" }).ToArray();

    /// <summary>
    /// Centre releases where it pressed, Wide drags to x = 900 over six move frames, and Ring8
    /// makes one move to x = 700.
    /// </summary>
    static readonly string[] Centre = Shot(), Wide = Shot(400, 6), Ring8 = Shot(200, 1);

    /// <summary>
    /// The level-1 route always comes first, then the parts in order; for example, Run(Centre,
    /// Centre, tail) gives 7 + 4 + 4 + 4 = 19 commands.
    /// </summary>
    static string[] Run(params IEnumerable<string>[] parts) => ToLevel1.Concat(parts.SelectMany(p => p)).ToArray();

    /// <summary>
    /// The whole shot is repeated, so Times(Wide, 5) is 5 × 10 = 50 commands.
    /// </summary>
    static IEnumerable<string> Times(string[] shot, int n) => Enumerable.Repeat(shot, n).SelectMany(s => s);


    [Fact]
    public void CentreShotsWinLevelOneWithThreeStarsAndNextOpensLevelTwo()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        // Two screen commands print two snapshots, one after the win and one after next, and the
        // asserts below search both.
        string o = GameRun.Play(data, Run(Centre, Centre, new[] { "screen", "click SingleWinWindow/next", "wait 6", "screen" }));
        Assert.Contains("windows: SingleWin SingleGame", o);
        Assert.Contains("SingleWinWindow/score = 22", o);
        // One character per level, read against the 3/60 star count shown on the map.
        Assert.Equal("30", p.Levels[0]);
        Assert.Contains("windows: LevelInfo Map", o);
        Assert.Contains("LevelInfoWindow/level = LEVEL 2", o);
        Assert.Contains("MapWindow/starNum = 3/60", o);
    }

    [Fact]
    public void WideShotsLoseAndRetryStartsTheLevelAgain()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        string o = GameRun.Play(data, Run(Times(Wide, 5), new[] { "screen", "click SingleMoreArrowWindow/giveup", "wait 2", "screen", "click SingleLoseWindow/retry", "wait 6", "screen" }));
        Assert.Contains("windows: SingleMoreArrow SingleGame", o);
        Assert.Contains("SingleGameWindow/bullNum = 0/20", o);
        // The trailing newline makes SingleLose the only open window in that snapshot.
        Assert.Contains("windows: SingleLose\n", o);
        Assert.Contains("SingleLoseWindow/score = 0", o);
        // Only the text from the last snapshot is searched, so the five arrows belong to the
        // restarted level and not to an earlier screen.
        Assert.Contains("SingleGameWindow/arrowNum = 5", o.Substring(o.LastIndexOf("windows:")));
        Assert.Equal("0", p.Levels[0]);
    }

    [Fact]
    public void AimAndOneMoreArrowAreBoughtWithCashUntilItRunsShort()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        // Buying the aim and one more arrow together uses up exactly these 230, so the next
        // continue finds too little cash.
        p.Cash = 230;
        string o = GameRun.Play(data, Run(new[] { "click SingleGameWindow/aim", "wait 1", "click BuyAimWindow/continue", "wait 2", "screen" },
            Times(Wide, 5), new[] { "click SingleMoreArrowWindow/continue", "wait 3", "screen" },
            Wide, new[] { "click SingleMoreArrowWindow/continue", "wait 2", "screen" }));
        Assert.Contains("button SingleGameWindow/aim (off)", o);
        Assert.Contains("SingleGameWindow/arrowNum = 1", o);
        Assert.Equal(0, p.Cash);
        Assert.Contains("windows: TipsSingleButton SingleMoreArrow SingleGame", o);
        Assert.Contains("You don't have enough cash!", o);
    }

    [Fact]
    public void BuyingAimWithTooLittleCashOpensCashNotEnough()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        string o = GameRun.Play(data, Run(new[] { "click SingleGameWindow/aim", "wait 1", "click BuyAimWindow/continue", "wait 1", "screen",
            "click CashNotEnoughWindow/video", "wait 0.5", "screen" }));
        Assert.Contains("windows: CashNotEnough BuyAim SingleGame", o);
        // The video's cash shown is what the server adds.
        Assert.Contains("AddCurrencyWindow/currency = 2", o);
        Assert.Equal(52, p.Cash);
    }

    [Fact]
    public void AWinShortOfThreeStarsOffersAnArrowFirstAndGivingUpKeepsOneStar()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        string o = GameRun.Play(data, Run(Times(Ring8, 3), Times(Wide, 2), new[] { "screen", "click SingleWinMoreArrowWindow/giveup", "wait 2", "screen" }));
        // Three Ring8 shots score 24, which passes the 20 needed before the two wide shots are
        // taken.
        Assert.Contains("SingleGameWindow/bullNum = 24/20", o);
        Assert.Contains("windows: SingleWinMoreArrow SingleGame", o);
        Assert.Contains("windows: SingleWin\n", o);
        Assert.Equal("10", p.Levels[0]);
    }

    // The lose and the win offer: the video's arrow comes once the video has played (the phone keeps that one was watched).
    [Theory]
    [InlineData("SingleMoreArrowWindow", 0)]
    [InlineData("SingleWinMoreArrowWindow", 3)]
    public void AnArrowForAVideoComesAfterTheVideoPlays(string window, int ring8)
    {
        string data = GameRun.NewData();
        InProc.NewPlayer(data);
        // Every run fires five arrows. With 0 Ring8 shots the level is lost, and with 3 it is won
        // short of three stars, so each case opens its own offer window.
        string o = GameRun.Play(data, Run(Times(Ring8, ring8), Times(Wide, 5 - ring8), new[] { "click " + window + "/videoBtn", "wait 2", "screen" }));
        Assert.StartsWith("windows: SingleGame\n", o.Substring(o.LastIndexOf("windows:")));
        Assert.Contains("SingleGameWindow/arrowNum = 1", o);
        // The watched count is read from the saved preferences, not from the screen.
        Assert.Equal(1, (int?)GameRun.Prefs(data)["ints"]["watchvideo"]);
    }

    [Fact]
    public void AStarChestOpensWithEnoughStarsAndTheNextStaysShut()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        p.Levels[0] = "3333333";
        // Play gets its commands directly here instead of through Run, so the run stops on the
        // map.
        string o = GameRun.Play(data, "wait 5", "click HomeWindow/MatchPage/page/m_Content/page_0/btnSingle", "wait 3", "screen", "click MapWindow/box1", "wait 3", "screen");
        // Seven levels at 3 stars each give 21 of the 60 stars.
        Assert.Contains("MapWindow/starNum = 21/60", o);
        Assert.Contains("button MapWindow/box2 (off)", o);
        Assert.Contains("windows: OpenBox", o);
        Assert.Contains(1, p.StarClaimed[0]);
    }

    // The newest level is 1, or 239 so that the video opens the map's last level.
    [Theory]
    [InlineData(1)]
    [InlineData(239)]
    public void AVideoUnlocksTheNextLevelOnTheMapAndClosesItsWaiting(int newest)
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        // One '0' per level reached, so newest = 239 makes a 239-character string.
        p.Levels[0] = new string('0', newest);
        // The level on the map is chosen by its number, one past the newest, so the video unlocks
        // that level.
        string o = GameRun.Play(data, "wait 5", "click HomeWindow/MatchPage/page/m_Content/page_0/btnSingle", "wait 3", "click RandomGiftWindow/close", "wait 1", "click MapWindow/root/levelPrefab(Clone)#" + (newest + 1), "wait 3", "screen");
        Assert.StartsWith("windows: Map Home", o.Substring(o.LastIndexOf("windows:")));
        // The string grows by exactly one level, from 239 to 240 characters in the second case.
        Assert.Equal(new string('0', newest + 1), p.Levels[0]);
    }
}

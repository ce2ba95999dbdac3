/*
 * Drives one-versus-one matches through scripted command lists, then checks the printed screens
 * and the player's stored record. Each test makes a fresh data folder with GameRun.NewData and
 * creates a player for it with InProc.NewPlayer. It then gives GameRun.Play a script built by
 * joining the shared fragments with Run. In the text that comes back, each "windows:" line starts
 * a printed screen, so tests slice from the last one to check where the game ended. Pending reads
 * the local result file back to check that no result is left waiting to upload.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PvpJobsTests
{
    /// <summary>
    /// Waits for Home, taps the first arena's self button, then waits long enough to reach the game
    /// window; every match-starting script here begins with it.
    /// </summary>
    static readonly string[] ToMatch = { "wait 3", "click HomeWindow/MatchPage/pvpEntrys_0/self", "wait 20" };

    // Enough turns for any 1v1 (sets and a shoot-off); a touch out of turn does nothing.
    static readonly string[] Shots = Enumerable.Repeat(new[] { "wait 6", "touch down 540 960", "wait 2.5", "touch up 540 960", "wait 4" }, 14).SelectMany(s => s).ToArray();

    // Every turn let pass loses the match; then the result's video is watched.
    static readonly string[] LoseAndWatch = Enumerable.Repeat("wait 12", 14).Concat(new[] { "wait 3", "screen", "click FinalResWindow/video", "wait 5" }).ToArray();

    /// <summary>
    /// Pauses the game, prints the confirm prompt so its text can be checked, then confirms leaving
    /// with the right-hand button.
    /// </summary>
    static readonly string[] GiveUp = { "click OneVsOneGameWindow/pause", "wait 1", "screen", "click TipsDoubleButtonWindow/rightBtn", "wait 5" };

    /// <summary>
    /// Joins the fragments in order into one command array; Shots alone adds 5 × 14 = 70 commands.
    /// </summary>
    static string[] Run(params IEnumerable<string>[] parts) => parts.SelectMany(p => p).ToArray();

    /// <summary>
    /// Reads pvpRecord.txt from the data folder as a LocalPvpResultRecord; File.ReadAllText throws
    /// if the file is absent, so the file must exist when this is called.
    /// </summary>
    static LocalPvpResultRecord Pending(string data) => JsonUtility.FromJson<LocalPvpResultRecord>(File.ReadAllText(Path.Combine(data, "pvpRecord.txt")));

    [Fact]
    public void AnOnlineMatchIsPlayedAgainstARecordAndItsResultCounted()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        // The screen printed after ToMatch shows the game window and the first set; the screen
        // after the shots and a last wait must be the result window.
        string o = GameRun.Play(data, Run(ToMatch, new[] { "screen" }, Shots, new[] { "wait 3", "screen" }));
        Assert.Contains("windows: OneVsOneGame", o);
        Assert.Contains("OneVsOneGameWindow/startSetNum = SET 1(1/2)", o);
        Assert.Contains("windows: FinalRes Bg", o.Substring(o.LastIndexOf("windows:")));
        // The test does not decide who wins, so it only checks that exactly one result was
        // counted.
        Assert.Equal(1, p.Wins + p.Losses);
        // Coins start at 1000, the entry fee takes 50 and a win adds 90: a win ends at 1040, a
        // loss at 950.
        Assert.Equal(1000 - 50 + p.Wins * 90, p.Coin);
        Assert.Equal(0, Pending(data).field);
    }

    [Fact]
    public void GivingUpAMatchCountsAsALoss()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        // Leaving through the pause prompt shows the warning, returns to Home, counts a loss and
        // leaves nothing pending.
        string o = GameRun.Play(data, Run(ToMatch, GiveUp, new[] { "screen" }));
        Assert.Contains("TipsDoubleButtonWindow/contentTxt = Your rival will win if you leave", o);
        Assert.Contains("Home Top Bg", o);
        Assert.Equal((0, 1), (p.Wins, p.Losses));
        Assert.Equal(0, Pending(data).field);
    }

    [Fact]
    public void ALostMatchsVideoGivesBackHalfTheFee()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        string o = GameRun.Play(data, Run(ToMatch, LoseAndWatch));
        // After a loss the video offers 25, half of the 50 fee, so coins end at 975.
        Assert.Contains("FinalResWindow/videoTxt = 25", o);
        Assert.Equal((0, 1), (p.Wins, p.Losses));
        Assert.Equal(1000 - 50 + 25, p.Coin);
        // GameRun.Prefs returns the saved preferences as JSON, and coin sits under "strings", so
        // it is compared as text.
        Assert.Equal("975", (string)GameRun.Prefs(data)["strings"]["coin"]);
    }

    [Fact]
    public void AFreeMatchOnTheSecondArenaLeavesTheFirstArenaFreeAndItsLossPaysNothingBack()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        // Enters the second arena through its video button, loses and watches the result video,
        // returns Home, then taps the first arena's self button.
        string o = GameRun.Play(data, Run(new[] { "wait 5", "click HomeWindow/MatchPage/pvpEntrys_1/video", "wait 20" }, LoseAndWatch,
            new[] { "click FinalResWindow/back", "wait 6", "screen", "click HomeWindow/MatchPage/pvpEntrys_0/self", "wait 3", "screen" }));
        // A free entry paid no fee, so the lost match's video gives back 0.
        Assert.Contains("FinalResWindow/videoTxt = 0", o);
        // Slicing from the back click checks only the screens after returning Home, where coins
        // are still the untouched 1000.
        Assert.Contains("TopWindow/coin = 1,000", o.Substring(o.IndexOf("clicked FinalResWindow/back")));
        // Tapping the first arena here ends on RandomGift over Match, not in a game.
        Assert.StartsWith("windows: RandomGift Match", o.Substring(o.LastIndexOf("windows:")));
        Assert.Equal((0, 1, 1000L), (p.Wins, p.Losses, p.Coin));
        // A second session takes the first arena through its video button. That sets the match
        // field to 1, marks the match free and moves the next free time more than 23 hours ahead.
        GameRun.Play(data, "wait 5", "click HomeWindow/MatchPage/pvpEntrys_0/video", "wait 5");
        Assert.Equal((1, true), (p.MatchField, p.MatchFree));
        Assert.True(p.FreeMatchAt > System.DateTime.UtcNow.AddHours(23));
    }

    [Fact]
    public void AResultNotUploadedIsUploadedAtTheNextLogin()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        GameRun.Play(data, ToMatch);
        // Saves a lost result for field 1, round 2 locally, as if it was never sent.
        File.WriteAllText(Path.Combine(data, "pvpRecord.txt"), JsonUtility.ToJson(new LocalPvpResultRecord { user_id = p.Id, field = 1, round = 2, win = false }));
        // The next launch only waits at Home; the saved loss is counted and the file no longer
        // holds a pending field.
        string o = GameRun.Play(data, "wait 5", "screen");
        Assert.Contains("Home Top Bg", o);
        Assert.Equal((0, 1), (p.Wins, p.Losses));
        Assert.Equal(0, Pending(data).field);
    }

    [Fact]
    public void AnEntryFeeAboveTheCoinsStartsNoMatch()
    {
        string data = GameRun.NewData();
        Player p = InProc.NewPlayer(data);
        // The sixth entry costs 5,000 against the player's 1000 coins, so tapping it opens
        // GotoCoinShop instead of a match.
        string o = GameRun.Play(data, "wait 3", "click HomeWindow/MatchPage/pvpEntrys_5/self", "wait 3", "screen",
            "click GotoCoinShopWindow/close", "wait 1", "click HomeWindow/MatchPage/pvpEntrys_5/self", "wait 1", "screen");
        Assert.Contains("HomeWindow/MatchPage/pvpEntrys_5/Fee = ENTRY FEE:5,000", o);
        // The prompt opens again at a second tap after it is closed.
        Assert.StartsWith("windows: GotoCoinShop ", o.Substring(o.LastIndexOf("windows:")));
        // No coins were taken and no match field was set.
        Assert.Equal(1000, p.Coin);
        Assert.Equal(0, p.MatchField);
    }

    [Fact]
    public void AFriendPlaysASharedRecordAndTheChallengeIsListed()
    {
        string a = GameRun.NewData(), b = GameRun.NewData();
        Player owner = InProc.NewPlayer(a);
        // The owner plays a match and shares it, which creates a challenge on the server.
        GameRun.Play(a, Run(ToMatch, Shots, new[] { "wait 3", "click FinalResWindow/share", "wait 3" }));
        string id = LastChallenge(owner.Id);
        // The friend starts with two deeplink entries holding the challenge id and the owner's id;
        // that launch goes to the challenge game rather than Home.
        Player friend = InProc.NewPlayer(b, ("android_shell_deeplink_race", id), ("android_shell_deeplink_user", owner.Id));
        string o = GameRun.Play(b, Run(new[] { "wait 23", "screen" }, Shots, new[] { "wait 3", "screen", "click ChallengeOverWindow/back", "wait 5",
            "click TopWindow/headBtn", "wait 3", "click ProfileWindow/challengeBtn", "wait 3", "screen" }));
        Assert.Contains("windows: ChallengeGame", o);
        Assert.Contains("windows: ChallengeOver Bg", o);
        string last = o.Substring(o.LastIndexOf("windows:"));
        Assert.StartsWith("windows: ChallengeRecord Profile", last);
        Assert.Contains("ChallengeRecordWindow/total = c_Total Games: 1", last);
        Assert.Contains("cellPrefab(Clone)/oppName = " + owner.Name, last);
        Assert.Single(friend.Challenges);
        Assert.Single(owner.Challenges);
        // Playing a shared record lists one challenge on each side but leaves the friend's win and
        // loss counts untouched.
        Assert.Equal(0, friend.Wins + friend.Losses);
    }

    /// <summary>
    /// Finds the highest challenge id the server knows for this user by asking for ids 1, 2, 3 and
    /// so on until the reply code is not "200".
    /// </summary>
    static string LastChallenge(string user)
    {
        int i = 1;
        while ((string)JObject.FromObject(GameRun.Server.State.Handle("/challenge/info", new Dictionary<string, string> { ["user_id"] = user, ["challenge_id"] = i.ToString() }))["code"] == "200") i++;
        // If ids 1 and 2 exist, id 3 fails and "2" is returned; with no challenge at all it
        // returns "0".
        return (i - 1).ToString();
    }

    [Fact]
    public void TheArGameOpensFromHomeAndQuitsBackToIt()
    {
        string data = GameRun.NewData();
        InProc.NewPlayer(data);
        // Closes the daily reward and random gift pop-ups first so the AR button on Home can be
        // clicked.
        string o = GameRun.Play(data, "wait 3", "click AllBonusWindow/close", "wait 1", "click RandomGiftWindow/close", "wait 1", "click HomeWindow/MatchPage/btnAR", "wait 5", "screen", "click ARWindow/quit", "wait 5", "screen");
        // The newline after AR makes sure it is the only window listed on that screen.
        Assert.Contains("windows: AR\n", o);
        Assert.Contains("Home Top Bg", o.Substring(o.LastIndexOf("windows:")));
    }

    [Fact]
    public void TheChosenEmojiShowsDuringAMatch()
    {
        InProc.NewPlayer(GameRun.NewData());
        // Runs a GameHost directly instead of GameRun.Play so the live window objects can be
        // inspected after the commands.
        var host = new GameHost();
        host.Start();
        foreach (string c in ToMatch.Concat(new[] { "click OneVsOneGameWindow/BtnEmoji", "wait 1", "click EmojiWindow/laugh", "wait 1" }))
            host.Execute(c);
        // The selfEmoji child of the one game window must be active and show the laugh emoji, and
        // the picker window must be closed.
        Transform shown = host.Windows().OfType<OneVsOneGameWindow>().Single().transform.Find("selfEmoji");
        Assert.True(shown.gameObject.activeInHierarchy);
        Assert.Equal(EmojiEnum.Laugh, shown.GetComponent<Emoji>().emoji);
        Assert.DoesNotContain(host.Windows(), w => w is EmojiWindow);
    }
}

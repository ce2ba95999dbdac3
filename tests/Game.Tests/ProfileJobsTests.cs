/*
 * Plays the host program as a player would, through rank, profile, settings, rating and inbox
 * screens, and checks both its screen dumps and the server's records. GameRun.Play starts a
 * separate host process, but the server it talks to runs in this test process. That lets a test
 * set up a Player record before a run and read it afterwards. Record logs a data folder in once so
 * the record exists, Id takes the user id out of a screen dump, and Ask calls the server's
 * handlers directly without going through HTTP.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// Jobs 26–34 (rank, profile, settings, rate, inbox), driven through the host as a player does.
public class ProfileJobsTests
{
    /// <summary>
    /// This is the path prefix of the rank page inside HomeWindow, which the rank test's clicks and
    /// assertions use.
    /// </summary>
    const string Rank = "HomeWindow/RankPage/";

    // A player who exists on the server already (logged in once in this process); returns their record there.
    static Player Record(string data)
    {
        // The host later runs on this same data folder, so it logs in as this same user. The
        // returned Player is the live object in the server's dictionary: fields set on it are what
        // the next run sees, and changes made during the run can be read from it afterwards.
        InProc.Fresh(data);
        InProc.Login();
        var players = InProc.Players;
        return players[UserData.GetInstance().user_id];
    }

    /// <summary>
    /// This dismisses AllBonusWindow, which the tests for players already known to the server close
    /// first.
    /// </summary>
    const string Close = "click AllBonusWindow/close";

    /// <summary>
    /// The id is the digits after "ID:" on ProfileWindow's idTxt line, so the run must have opened
    /// the profile and dumped the screen. Without that line the result is an empty string.
    /// </summary>
    static string Id(string output) => Regex.Match(output, @"ProfileWindow/idTxt = ID:(\d+)").Groups[1].Value;

    static JObject Ask(string path, string user, params (string k, string v)[] form)
    {
        // user_id is set first, so a form pair with the same key passed by the caller replaces it.
        var f = new Dictionary<string, string> { ["user_id"] = user };
        foreach (var (k, v) in form) f[k] = v;
        return JObject.FromObject(GameRun.Server.State.Handle("/Archery/" + path, f));
    }

    [Fact]
    public void RankPagesListTheServersRowsAndARowOpensThatPlayersProfile()
    {
        // A different fresh player is played first, so the server already holds a second record
        // when the rank pages are read.
        GameRun.Play(GameRun.PastTutorial(), "wait 5");
        string o = GameRun.Play(GameRun.PastTutorial(), "wait 5", "click HomeWindow/RankToggle", "wait 2", "click " + Rank + "nationalPanel/rankPage/lastBtn", "screen",
            "click " + Rank + "nationalPanel/lastPage/backBtn", "click " + Rank + "globalToggle", "wait 1",
            "click " + Rank + "globalPanel/rankPage/root/prefabs_0(Clone)/self", "wait 2", "screen");
        Assert.Contains(Rank + "nationalPanel/lastPage/myRank = ", o);
        Assert.Contains(Rank + "globalPanel/rankPage/root/prefabs_0(Clone)/rank = 1", o);
        Assert.Contains("windows: Profile", o);
        // A profile opened from a rank row shows no reset button.
        Assert.DoesNotContain("ProfileWindow/resetBtn", o);
        Assert.DoesNotContain("RankWeekPage", o);
    }

    [Fact]
    public void HeadAndNationChangesAreUploadedTheFirstNationChangeIsFree()
    {
        string o = GameRun.Play(GameRun.PastTutorial(), "wait 5", "click TopWindow/headBtn", "wait 2", "screen",
            "click ProfileWindow/selectHeadPanel/heads/head_2", "wait 1", "click ProfileWindow/flag", "wait 1",
            "click FlagWindow/root/flag_JP", "click FlagWindow/btnChoose", "wait 2", "screen");
        // The id parsed from the dump finds the record directly, because the server's dictionary
        // lives in this process.
        Player p = InProc.Players[Id(o)];
        Assert.Equal(2, p.Head);
        Assert.Equal("JP", p.Country);
        // The first nation change is free, so no confirmation window should appear before the
        // change is uploaded.
        Assert.DoesNotContain("windows: ChangeNationSure", o);
    }

    [Fact]
    public void AnEmptyNameIsRefusedAndANewNameGoesThroughTheServer()
    {
        string name = "Robin" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
        string o = GameRun.Play(GameRun.PastTutorial(), "wait 5", "click TopWindow/headBtn", "wait 2", "click ProfileWindow/EditNameBtn", "wait 1",
            "type EditNameWindow/nameInput  ", "click EditNameWindow/sureBtn", "wait 1", "screen",
            "type EditNameWindow/nameInput " + name, "click EditNameWindow/sureBtn", "wait 2", "screen");
        Assert.Contains("windows: EditName Profile", o);
        Assert.Contains("ProfileWindow/myName = " + name, o);
    }

    [Fact]
    public void TheLanguageIsKeptAndAnEmptyFeedbackIsRefused()
    {
        string data = GameRun.PastTutorial();
        string o = GameRun.Play(data, "wait 5", "click TopWindow/settingBtn", "wait 1",
            "click SettingWindow/btnLanguage", "wait 1", "click LanguageWindow/countries_0", "click LanguageWindow/btnOK", "wait 1",
            "click SettingWindow/btnContact", "wait 1", "click ContactWindow/btnSend", "wait 1", "screen");
        Assert.Contains("TipsSingleButtonWindow/contentTxt = please enter your feedback!", o);
        // The chosen language was saved into the PlayerPrefs file under the strings section.
        Assert.False(string.IsNullOrEmpty((string)GameRun.Prefs(data)["strings"]["language"]));
    }

    [Fact]
    public void RatingInTheStoreIsRewardedOnce()
    {
        string o = GameRun.Play(GameRun.PastTutorial(), "wait 5", "click TopWindow/headBtn", "wait 2", "screen", "click ProfileWindow/closeBtn", "wait 1",
            "click TopWindow/settingBtn", "wait 1", "click SettingWindow/btnRate", "wait 2", "click SettingWindow/btnRate", "wait 2");
        // A verification code is fetched from the server and used for a direct claim of the star
        // reward, and the reply code "1" is expected.
        string code = (string)Ask("verificationCode", Id(o))["data"]["code"];
        Assert.Equal("1", (string)Ask("lorrofen/star/reward", Id(o), ("code", code))["code"]);
        // The total is the record's starting 1000 coins plus a single 3000 reward, so across the
        // two taps on btnRate and the direct claim, only one reward was paid.
        Assert.Equal(1000 + 3000, (int)Ask("reward/freeCoin/info", Id(o))["data"]["current_coin"]);
    }

    [Fact]
    public void InboxRewardsAreClaimedAndTheMailsDeleted()
    {
        string o = GameRun.Play(GameRun.PastTutorial(), "wait 5", "click TopWindow/headBtn", "wait 2", "screen", "click ProfileWindow/closeBtn", "wait 1",
            "click HomeWindow/InboxToggle", "wait 2", "click HomeWindow/InboxPage/btnGetAll", "wait 2", "screen", "click HomeWindow/InboxPage/btnDeleteAll", "wait 1",
            "click TipsDoubleButtonWindow/rightBtn", "wait 2");
        Assert.Contains("GetRewardWindow/cardRoot/posPrefab(Clone)/coinPrefab(Clone)/num = 500", o);
        // After "delete all" is confirmed, the server's own mail list for this player is empty.
        Assert.Empty((JArray)Ask("email/info", Id(o))["data"]["list"]);
    }

    [Fact]
    public void CareerResetIsConfirmedAndCostsItsCash()
    {
        string data = GameRun.PastTutorial();
        Player p = Record(data);
        // The record is edited before the run, so the profile first shows 3-1 and, after the
        // reset, 0-0.
        p.Wins = 3; p.Losses = 1; p.Cash = 150;
        string o = GameRun.Play(data, "wait 5", Close, "wait 1", "click TopWindow/headBtn", "wait 2", "screen",
            "click ProfileWindow/resetBtn", "wait 1", "click ResetSureWindow/continueBtn", "wait 2", "screen");
        Assert.Contains("ProfileWindow/recordTxt = 3-1", o);
        Assert.Contains("ProfileWindow/recordTxt = 0-0", o);
        Assert.Contains("TipsSingleButtonWindow/contentTxt = Reset success!", o);
        // The reset is charged once from the 150 cash set above.
        Assert.Equal(150 - ProjectConst.ResetCost, p.Cash);
        Assert.Equal(0, p.Wins);
    }

    [Fact]
    public void CareerResetIsRefusedWhenShortOfCash()
    {
        string data = GameRun.PastTutorial();
        Player p = Record(data);
        // Cash keeps the record's default of 50, which this test expects to be too little for a
        // reset.
        p.Wins = 3;
        string o = GameRun.Play(data, "wait 5", Close, "wait 1", "click RandomGiftWindow/close", "wait 1", "click TopWindow/headBtn", "wait 2",
            "click ProfileWindow/resetBtn", "wait 1", "click ResetSureWindow/continueBtn", "wait 2", "screen");
        Assert.DoesNotContain("Reset success!", o);
        // The window list from the last screen begins with Home, so neither Profile nor a result
        // tip is left on top after the refusal.
        Assert.StartsWith("windows: Home Top Bg", o.Substring(o.LastIndexOf("windows:")));
        Assert.Equal(3, p.Wins);
        Assert.Equal(50, p.Cash);
    }

    [Fact]
    public void SoundTogglesAreKeptAcrossARestart()
    {
        string data = GameRun.PastTutorial();
        // Each of the three toggles is tapped once. The second run uses the same data folder, so
        // it shows whether the new states were kept.
        GameRun.Play(data, "wait 5", Close, "wait 1", "click TopWindow/settingBtn", "wait 1",
            "click SettingWindow/lobbyToggle", "click SettingWindow/ingameToggle", "click SettingWindow/soundToggle");
        string o = GameRun.Play(data, "wait 5", Close, "wait 1", "click TopWindow/settingBtn", "wait 1", "screen");
        foreach (string t in new[] { "lobbyToggle", "ingameToggle", "soundToggle" })
            Assert.Contains("swap   SettingWindow/" + t + " [ ]", o);
    }

    [Fact]
    public void SpecialThanksAndAboutOpenAndCloseFromSettings()
    {
        string data = GameRun.PastTutorial();
        Record(data);
        string o = GameRun.Play(data, "wait 5", Close, "wait 1", "click RandomGiftWindow/close", "wait 1", "click TopWindow/settingBtn", "wait 1",
            "click SettingWindow/btnSpecialThanks", "wait 1", "screen", "click SpecialThanksWindow/closeBtn", "wait 1",
            "call SettingWindow.OnClickAbout", "wait 1", "screen", "click AboutWindow/closeBtn", "wait 1", "screen");
        Assert.Contains("windows: SpecialThanks Setting", o);
        Assert.Contains("windows: About Setting", o);
        Assert.Contains("AboutWindow/version = 版本 ", o);
        Assert.StartsWith("windows: Setting Home", o.Substring(o.LastIndexOf("windows:")));
    }

    [Fact]
    public void TheInboxPageRefreshesItsMailFromTheServerAndAMailIsTakenThenDeleted()
    {
        string data = GameRun.PastTutorial();
        Player p = Record(data);
        // The mail is put straight into the live record before the run, with one reward of 20 of
        // item 900, and the game loads it when the inbox page opens.
        var prize = new Mail { Id = "77", Title = "Prize", Content = "For you", Sent = System.DateTime.UtcNow, Attached = true };
        prize.Rewards.Add((900, 20));
        p.Mails.Add(prize);
        string o = GameRun.Play(data, "wait 5", Close, "wait 1", "click HomeWindow/InboxToggle", "wait 2", "screen",
            "click HomeWindow/InboxPage/root/prefab(Clone)#2", "wait 1", "click SingleEmailWindow/btnGet", "wait 3", "screen",
            "click SingleEmailWindow/btnDelete", "wait 2", "screen");
        Assert.Contains("InboxPage/root/prefab(Clone)#2/title = Prize", o);
        Assert.Contains("button SingleEmailWindow/btnDelete", o);
        // The window list from the last screen no longer shows a Prize row, so the mail was
        // removed from the page.
        Assert.DoesNotContain("= Prize", o.Substring(o.LastIndexOf("windows:")));
        // Taking the mail raised cash from the default 50 by 20, so the test expects item 900 to
        // pay into cash.
        Assert.Equal(50 + 20, p.Cash);
        Assert.DoesNotContain(p.Mails, m => m.Id == "77");
    }

    [Fact]
    public void AMailTakenOnAnotherPhoneIsRefusedAndGrantsNothing()
    {
        using var phone = new WifiJobsTests.Phone();
        phone.Do("wait 5");
        var prize = new Mail { Id = "78", Title = "Prize", Content = "For you", Sent = System.DateTime.UtcNow, Attached = true };
        prize.Rewards.Add((900, 20));
        phone.Record.Mails.Add(prize);
        phone.Do(Close, "wait 1", "click HomeWindow/InboxToggle", "wait 2", "click HomeWindow/InboxPage/root/prefab(Clone)#2", "wait 1");
        // Attached is cleared on the server only after the mail is already open on the phone, so
        // the phone still offers the claim while the server treats it as already taken.
        prize.Attached = false;
        string o = phone.Do("click SingleEmailWindow/btnGet", "wait 3", "screen");
        Assert.Contains("TipsSingleButtonWindow/contentTxt = You already claimed this!", o);
        // The refusal leaves cash at its default of 50, and the claim button is still shown.
        Assert.Contains("TopWindow/cash = 50", o);
        Assert.Contains("button SingleEmailWindow/btnGet", o);
    }
}

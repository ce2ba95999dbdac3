/*
 * Drives whole game runs from start-up through login, tutorial and settings against a test server,
 * then checks the printed screen dumps, the saved PlayerPrefs file and the server's player
 * records. Each test builds a data folder, either fresh or seeded through Phone, runs a
 * '|'-separated command script with Play or PlayAt, and reads results back through Ints, Pref and
 * Record. Tests that change GameRun.Server.State put it back in a finally block, because that
 * state is shared by every later run.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class StartJobsTests
{
    /// <summary>
    /// One drag-and-release shot: press at 540,960, move 10 pixels up, release there, then wait 8.
    /// The tutorial test swaps the "540 950" points so that its first shot is released far off
    /// screen.
    /// </summary>
    const string Shot = "touch down 540 960|wait 3|touch move 540 950|wait 1|touch up 540 950|wait 8";

    // A phone with these PlayerPrefs ints (and the level string), as an earlier session left them.
    static string Phone(string levels = null, params (string key, int value)[] ints)
    {
        // Fresh points PlayerPrefs at this folder before the writes, and Save flushes them so the
        // next Play reads them at start-up; a null levels leaves the level string unset.
        string data = GameRun.NewData();
        InProc.Fresh(data);
        foreach (var (key, value) in ints) PlayerPrefs.SetInt(key, value);
        if (levels != null) PlayerPrefs.SetString(PlayerPreferDefine.NewLevel, levels);
        PlayerPrefs.Save();
        return data;
    }

    /// <summary>
    /// The whole script is one string, so "wait 3|screen" becomes the two commands "wait 3" and
    /// "screen".
    /// </summary>
    static string Play(string data, string commands) => GameRun.Play(data, commands.Split('|'));

    // The server's record of the player this phone logged in as (the game marks "start<user id>" at login).
    static Player Record(string data)
    {
        // Takes the last int key that starts with "start", so the newest login counts if there
        // were several; Substring(5) strips the prefix, e.g. "start42" gives id "42", and Last
        // throws if no such key was saved.
        string id = Ints(data).Properties().Select(p => p.Name).Last(n => n.StartsWith("start")).Substring(5);
        var players = InProc.Players;
        return players[id];
    }

    static JObject Ints(string data)
    {
        string f = Path.Combine(data, "playerprefs.json");
        // A folder that never saved prefs yields an empty object, so Pref reads 0 and Count reads
        // 0 rather than failing.
        return File.Exists(f) ? (JObject)JObject.Parse(File.ReadAllText(f))["ints"] : new JObject();
    }

    /// <summary>
    /// A missing key casts to null and falls back to 0.
    /// </summary>
    static int Pref(string data, string key) => (int?)Ints(data)[key] ?? 0;

    [Fact]
    public void StopServerNoticeShowsTheAnnouncementAndOfflineGoesOn()
    {
        // These flags live on the shared server, so the finally block must clear them or every
        // later test would start in maintenance.
        GameRun.Server.State.Notice = "Down for maintenance";
        GameRun.Server.State.StopServer = true;
        try
        {
            string o = Play(GameRun.NewData(), "wait 3|screen|click AnnouncementWindow/btnOffline|wait 5|screen");
            // Both windows are up, the text comes from Notice, and while the server is stopped
            // there is an Exit button but no OK button.
            Assert.Contains("windows: Announcement Login", o);
            Assert.Contains("AnnouncementWindow/content = Down for maintenance", o);
            Assert.Contains("button AnnouncementWindow/btnExit", o);
            Assert.DoesNotContain("AnnouncementWindow/btnOK", o);
            // A fresh folder has no tutorial mark, so playing offline leads into the Guide.
            Assert.Contains("windows: Guide", o);
            // The back key plays offline as the shown button does.
            o = Play(Phone(null, ("android_shell_agree_policy", 1)), "wait 3|call UIManager.OnBackPress|wait 5|screen");
            // With the policy already accepted, the back key lands on Home instead.
            Assert.Contains("windows: Home", o);
        }
        finally
        {
            GameRun.Server.State.Notice = null;
            GameRun.Server.State.StopServer = false;
        }
    }

    [Fact]
    public void NewerServerVersionStopsAtTheUpdateNotice()
    {
        // A server version far above the client's makes start-up stop at the update notice.
        GameRun.Server.State.NewerVersion = new[] { 99, 0, 0 };
        try
        {
            string data = GameRun.NewData();
            string o = Play(data, "wait 3|screen|click TipsSingleButtonWindow/btn|wait 3|screen");
            Assert.Contains("contentTxt = There is a new version of the game, please update it now", o);
            // Only the last screen dump counts: after the button is pressed, the Login window is
            // still up.
            Assert.Contains("windows: Login", o.Substring(o.LastIndexOf("windows:")));
            // Expects neither a firstinstall mark nor any other saved int, as the run never got
            // past the notice.
            Assert.Equal(0, Pref(data, "firstinstall") + Ints(data).Count);
        }
        finally { GameRun.Server.State.NewerVersion = null; }
    }

    [Fact]
    public void GuestLoginOpensHomeOnTheMatchPageAndStartsTheHeartbeat()
    {
        string data = GameRun.PastTutorial();
        // Waiting 35 leaves time for the guest login and for at least two heartbeats to reach the
        // server.
        string o = Play(data, "wait 35|screen");
        Assert.Contains("Home Top Bg", o);
        Assert.Contains("toggle HomeWindow/MatchToggle [x]", o);
        Player p = Record(data);
        Assert.StartsWith("Guest", p.Name);
        Assert.True(p.Beats >= 2);
    }

    [Fact]
    public void AHalfWrittenItemFileStillStartsTheGame()
    {
        string data = GameRun.PastTutorial();
        // Cuts the item file off in the middle of its JSON.
        File.WriteAllText(Path.Combine(data, "ownData.txt"), "{\"items\":[{\"id\":");
        Assert.Contains("Home Top Bg", Play(data, "wait 5|screen"));
    }

    [Fact]
    public void FacebookLoginBringsBackTheSamePlayerOnAnotherPhone()
    {
        string cmds = "wait 5|call HomeWindow.OnClickLogin|wait 2|click LoginWindow/BtnFB|wait 3|screen";
        // Two separate data folders stand for two phones that log in with the same Facebook
        // account.
        string a = GameRun.PastTutorial(), b = GameRun.PastTutorial();
        Assert.Contains("Home Top Bg", Play(a, cmds));
        Play(b, cmds);
        Player pa = Record(a);
        Assert.Equal("10000001", pa.FacebookId);
        // Assert.Same checks that both phones resolve to the very same server record, not an equal
        // copy.
        Assert.Same(pa, Record(b));
    }

    [Fact]
    public void AFacebookPlayerComesBackAsThemselvesAfterARestart()
    {
        string data = GameRun.PastTutorial();
        Play(data, "wait 5|call HomeWindow.OnClickLogin|wait 2|click LoginWindow/BtnFB|wait 3");
        Player fb = Record(data);
        // The record is looked up once; its connection id from the first session is kept so it can
        // be compared after the second run.
        string conn = fb.Conn;
        Play(data, "wait 5");
        // The restart logs in again by itself and gives the same record a new connection.
        Assert.NotEqual(conn, fb.Conn);
    }

    [Fact]
    public void TheChosenLanguageStaysAfterARestart()
    {
        string data = GameRun.PastTutorial();
        // countries_3 is clicked twice, so the check also covers that a second click does not turn
        // the choice off.
        string o = Play(data, "wait 5|click TopWindow/settingBtn|wait 1|click SettingWindow/btnLanguage|wait 1|click LanguageWindow/countries_3|click LanguageWindow/countries_3|screen|click LanguageWindow/btnOK|wait 2");
        // The dump lists the toggles in order, so this pins countries_2 off right next to
        // countries_3 on.
        Assert.Contains("countries_2 [ ]\n  toggle LanguageWindow/countries_3 [x]", o);
        Assert.Contains("toggle LanguageWindow/countries_3 [x]", Play(data, "wait 5|click TopWindow/settingBtn|wait 1|click SettingWindow/btnLanguage|wait 1|screen"));
        Assert.Equal("french", Record(data).Language);
    }

    [Fact]
    public void ConnectionFailureOffersOfflinePlayWhichOpensHomeWithThePolicyAccepted()
    {
        string data = Phone(null, ("android_shell_agree_policy", 1));
        // Port 1 on the local machine has no server, so the login fails and the two-button window
        // shows.
        string o = GameRun.PlayAt("http://127.0.0.1:1/Archery/", data, "wait 3", "screen", "click TipsDoubleButtonWindow/rightBtn", "wait 5", "screen");
        Assert.Contains("rightButtonTxt = Play offline", o);
        Assert.Contains("Home Top Bg", o);
    }

    [Fact]
    public void TutorialShotsLeadToTheLicenseWhichNeedsItsToggle()
    {
        string data = GameRun.NewData();
        // The first shot misses the target: the tutorial goes on to its wind step all the same.
        string o = Play(data, "wait 8|" + Shot.Replace("540 950", "3000 -2000") + "|click GuideWindow/windAnimObj/windAnimTrans|wait 4|" + Shot
            + "|screen|click LicenseWindow/agree|click LicenseWindow/btnContinue|wait 1|screen|click LicenseWindow/agree|click LicenseWindow/btnContinue|wait 10|screen");
        // The tutorial reaches its wind step even after the missed first shot.
        Assert.Contains("windText = WIND 2.0", o);
        Assert.Contains("windows: License Guide", o);
        // The dump after the first agree and continue clicks shows Continue still off; only the
        // second pair of clicks leads on to Home.
        Assert.Contains("button LicenseWindow/btnContinue (off)", o);
        Assert.Contains("Home Top Bg", o);
        // Finishing the tutorial and accepting the license each save a 1.
        Assert.Equal(1, Pref(data, "CompleteGuide"));
        Assert.Equal(1, Pref(data, "android_shell_agree_policy"));
    }

    [Fact]
    public void ReLoginAndUploadsReachTheServer()
    {
        // A returning phone with a saved level string and the tutorial done.
        string data = Phone("3320", ("CompleteGuide", 1));
        string o = Play(data, "wait 5|call HomeWindow.OnClickLogin|wait 2|screen|click LoginWindow/BtnGuest|wait 3|click HomeWindow/MatchPage/page/m_Content/page_0/btnSingle|wait 3|screen");
        // Removing carriage returns lets the check require Login to be the only window in that
        // list.
        Assert.Contains("windows: Login\n", o.Replace("\r", ""));
        Assert.Contains("windows: Map", o);
        Player p = Record(data);
        Assert.NotEqual("", p.Language);
        // The saved level string reaches the server as the first entry of the record's Levels.
        Assert.Equal("3320", p.Levels[0]);
    }

    [Fact]
    public void ExitFromTheLoginAndAnnouncementWindowsEndsTheRun()
    {
        // The unreachable server again gives the two-button window, whose left button is Exit.
        string o = GameRun.PlayAt("http://127.0.0.1:1/Archery/", GameRun.NewData(), "wait 3", "screen", "click TipsDoubleButtonWindow/leftBtn", "wait 1", "screen");
        Assert.Contains("leftButtonTxt = Exit", o);
        // Nothing printed after the click holds a window list, so the run ended rather than
        // showing another screen.
        Assert.DoesNotContain("windows:", o.Substring(o.IndexOf("clicked")));
        GameRun.Server.State.StopServer = true;
        try { o = Play(GameRun.NewData(), "wait 3|screen|click AnnouncementWindow/btnExit|wait 1|screen"); }
        finally { GameRun.Server.State.StopServer = false; }
        // With no Notice set, the stop shows a default maintenance text, with both Offline and
        // Exit buttons.
        Assert.Contains("AnnouncementWindow/content = The server is under maintenance.", o);
        Assert.Contains("button AnnouncementWindow/btnOffline", o);
        Assert.DoesNotContain("windows:", o.Substring(o.IndexOf("clicked")));
    }
}

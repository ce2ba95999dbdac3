/*
 * Plays a WiFi match between two host processes that share one test server. Each Phone seeds a
 * data folder past the tutorial, starts a host, feeds it commands on standard input and collects
 * everything it prints. Start takes both phones through creating, joining and readying a room, and
 * PlayToOver shoots until both reach WifiOver. The tests then compare the screens with the coins
 * on the server's records, and each Phone is disposed so that its process quits.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Two players on this machine: two host processes (as the README starts them), driven command by command.
public class WifiJobsTests
{
    internal sealed class Phone : IDisposable
    {
        readonly Process p;
        /// <summary>
        /// Output and error lines go into one queue, which Do reads in arrival order.
        /// </summary>
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        /// <summary>
        /// Counter for unique marks, so a leftover mark line from an earlier command cannot end a
        /// later read.
        /// </summary>
        int marks;
        public readonly string Data = GameRun.NewData();

        public Phone()
        {
            InProc.Fresh(Data);
            PlayerPrefs.SetInt(PlayerPreferDefine.CompleteGuide, 1);
            PlayerPrefs.Save();
            p = GameRun.StartHost(GameRun.Server.BaseUrl, Data);
            p.OutputDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
            p.ErrorDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        // Runs the commands and returns what the host printed for them.
        public string Do(params string[] commands)
        {
            var sb = new StringBuilder();
            foreach (string c in commands)
            {
                // Each command is followed by a mark the host doesn't know; its "unknown command"
                // reply shows that all output for the command has been printed. Reading stops
                // there, or when no line comes within 120 seconds.
                string mark = "mark" + ++marks;
                p.StandardInput.WriteLine(c);
                p.StandardInput.WriteLine(mark);
                for (string l; lines.TryTake(out l, 120000) && l != "unknown command: " + mark;) sb.AppendLine(l);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Single requires exactly one start key in this phone's prefs.
        /// </summary>
        public Player Record => InProc.Players[Ints().Properties().Select(x => x.Name).Single(n => n.StartsWith("start")).Substring(5)];
        public long Coin => Record.Coin;

        JObject Ints() => (JObject)GameRun.Prefs(Data)["ints"];

        public void Dispose()
        {
            // Asks the host to quit, then kills it if it has not exited within 20 seconds.
            p.StandardInput.WriteLine("quit");
            if (!p.WaitForExit(20000)) p.Kill();
        }
    }

    /// <summary>
    /// Holds at one point and releases at the same point.
    /// </summary>
    static readonly string[] Centre = { "touch down 500 900", "wait 2.5", "touch up 500 900", "wait 1", "screen" };
    /// <summary>
    /// Drags 400 pixels to the right before the release, so the shot goes wide.
    /// </summary>
    static readonly string[] Wide = new[] { "touch down 500 900", "wait 2.5" }.Concat(Enumerable.Repeat("touch move 900 900", 6))
        .Concat(new[] { "touch up 900 900", "wait 1", "screen" }).ToArray();

    // Both open HomeSearch; the host creates a 500-coin room, the guest finds and joins it, both get ready and the match starts.
    static (string host, string guest) Start(Phone host, Phone guest)
    {
        // Both phones open the WiFi room list.
        foreach (Phone p in new[] { host, guest }) p.Do("wait 3", "click HomeWindow/MatchPage/page/m_Content/page_1/btnWIFI", "wait 1");
        // One press of btnAdd makes the entry fee 500, as the check below confirms.
        host.Do("click HomeSearchWindow/content/BtnCreate", "click HomeSearchWindow/betWindow/btnAdd", "click HomeSearchWindow/betWindow/BtnSure", "wait 2");
        string list = "";
        // Polls both phones twice and keeps only the last round's output.
        for (int i = 0; i < 2; i++) list = host.Do("wait 1") + guest.Do("wait 1", "screen");
        Assert.Contains("roomPrefab(Clone)/playerCount = 1/2", list);
        Assert.Contains("roomPrefab(Clone)/bet = ENTRY FEE:500", list);
        // The bet panel is closed once the room exists.
        Assert.DoesNotContain("btnAdd", list);

        guest.Do("click HomeSearchWindow/content/root/roomPrefab(Clone)/BtnJoin", "wait 1");
        Assert.Contains("myroom/player2/myName = Guest", host.Do("wait 2", "screen"));
        host.Do("click HomeSearchWindow/myroom/readyObj", "wait 1");
        guest.Do("click HomeSearchWindow/myroom/readyObj", "wait 1");
        string h = "", g = "";
        // Eight one-second rounds give the match time to start; h and g keep only the last dumps.
        for (int i = 0; i < 8; i++) { h = host.Do("wait 1", "screen"); g = guest.Do("wait 1", "screen"); }
        Assert.StartsWith("windows: WifiGame", h.Split('\n').Last(l => l.StartsWith("windows:")));
        Assert.Contains("WifiGameWindow/oppComp/myName = Guest", g);
        return (h, g);
    }

    // The host aims at the centre, the guest wide: the host takes the sets until WifiOver shows on both.
    static (string host, string guest) PlayToOver(Phone host, Phone guest)
    {
        string h = "", g = "";
        // At most 40 rounds, stopping once both last dumps show WifiOver.
        for (int i = 0; i < 40 && !(h.Contains("windows: WifiOver") && g.Contains("windows: WifiOver")); i++)
        {
            h = host.Do(Centre);
            g = guest.Do(Wide);
        }
        return (h, g);
    }

    [Fact]
    public void HostedRoomIsJoinedPlayedToWifiOverOnBothAndTheBetSettled()
    {
        using Phone host = new Phone(), guest = new Phone();
        Start(host, guest);
        var (h, g) = PlayToOver(host, guest);
        Assert.Contains("windows: WifiOver", h);
        Assert.Contains("windows: WifiOver", g);
        Assert.Contains("WifiOverWindow/oppScore_0 = 0", h);
        Assert.Contains("WifiOverWindow/selfScore_0 = 0", g);
        // The host's +500 must appear before the guest's -500 in the joined output.
        Assert.Matches(@"WifiOverWindow/selfCoin = \+500[\s\S]*WifiOverWindow/selfCoin = -500", host.Do("wait 4", "screen") + guest.Do("wait 4", "screen"));
        // From 1000 each, the host won the 500 fee from the guest.
        Assert.Equal(1500, host.Coin);
        Assert.Equal(500, guest.Coin);
    }

    [Fact]
    public void QuittingMidMatchDismissesTheRoomForBothAndMovesNoCoins()
    {
        using Phone host = new Phone(), guest = new Phone();
        Start(host, guest);
        Assert.Contains("contentTxt = room_dismiss", guest.Do("call WifiGameWindow.Quit", "wait 2", "screen"));
        string h = "";
        for (int i = 0; i < 6; i++) { h = host.Do("wait 1", "screen"); guest.Do("wait 1"); }
        Assert.Contains("windows: TipsSingleButton Bg", h);
        Assert.Contains("contentTxt = room_dismiss", h);
        Assert.Equal(1000, host.Coin);
        Assert.Equal(1000, guest.Coin);
    }

    [Fact]
    public void ABetTheLoserCanNoLongerPayEndsTheMatchWithNoCoinsShownOrMoved()
    {
        using Phone host = new Phone(), guest = new Phone();
        Start(host, guest);
        // The guest's server coins drop below the 500 fee in the middle of the match.
        guest.Record.Coin = 100;
        var (h, g) = PlayToOver(host, guest);
        Assert.Contains("windows: WifiOver", h);
        Assert.Contains("windows: WifiOver", g);
        Assert.DoesNotContain("selfCoin", host.Do("wait 4", "screen") + guest.Do("wait 4", "screen"));
        Assert.Equal(1000, host.Coin);
        Assert.Equal(100, guest.Coin);
    }

    [Fact]
    public void APhoneWhoseGameEndsWithoutLeavingIsDroppedAndTheRoomDismissed()
    {
        using Phone host = new Phone();
        // Disposing the guest right after Start quits its host process in the middle of the match.
        using (Phone guest = new Phone()) Start(host, guest);
        string h = host.Do("wait 8", "screen");
        Assert.Contains("windows: TipsSingleButton Bg", h);
        Assert.Contains("contentTxt = room_dismiss", h);
    }
}

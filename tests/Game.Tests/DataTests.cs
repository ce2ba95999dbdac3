/*
 * Checks two things against a fresh in-process game: that the UIPath asset parses into one
 * distinct, matching window per entry, and how a refused request through HttpNetWork reports the
 * server's message.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void EveryUIPathEntryParsesToAWindowName()
    {
        InProc.Fresh();
        string text = Resources.Load<TextAsset>("UIPath").text;
        UIWindowJson json = JsonUtility.FromJson<UIWindowJson>(text);
        // Counting the raw "windowNameString" keys in the text catches an entry that JsonUtility
        // dropped, since a lost entry makes the parsed list shorter than the count.
        Assert.Equal(Regex.Matches(text, "windowNameString").Count, json.infoList.Count);
        Assert.All(json.infoList, i => Assert.Equal(i.windowNameString, i.windowName.ToString()));
        Assert.Equal(json.infoList.Count, json.infoList.Select(i => i.windowName).Distinct().Count());
    }

    [Fact]
    public void AnErrorCodeReachesTheCallerAsItsMessage()
    {
        InProc.Fresh();
        InProc.Login();
        NetResponse bad = InProc.Send(a => HttpNetWork.GetInstance().UnlockEquip(999, a));
        // A reply the server answered is not flagged as an error; the refusal shows only in Error,
        // and the heartbeat after it shows that a success leaves Error empty.
        Assert.False(bad.IsError);
        Assert.Equal("Equipment doesn't exist", bad.Error);
        NetResponse ok = InProc.Send(a => HttpNetWork.GetInstance().HeartBeat(a));
        Assert.Equal("", ok.Error);
    }
}

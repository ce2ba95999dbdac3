using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Runs the game's own code in this process: a fresh data folder (a new phone), the server stand-in, frames stepped until done.
public static class InProc
{
    public static void Fresh(string data = null)
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_SERVER", GameRun.Server.BaseUrl);
        Environment.SetEnvironmentVariable("GAME_DATA", data ?? GameRun.NewData());
        PlayerPrefs.Reload();
        foreach (Type t in new[] { typeof(UserData), typeof(GameData), typeof(SingleGameConfig) })
            t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (string f in new[] { "loadedRes", "loadingRes" })
            ((System.Collections.IDictionary)typeof(ResourcesManager).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        UnsafeMsgCenter.Instance = new UnsafeMsgCenter();
        HttpNetWork.isLogin = false;
        LoginWindow.firstLogin = true;
    }

    // A restart of the game on the same phone.
    public static void Restart() => Fresh(Environment.GetEnvironmentVariable("GAME_DATA"));

    public static void Until(Func<bool> done, int frames = 600)
    {
        for (int i = 0; i < frames && !done(); i++) GameHost.Frame();
    }

    public static NetResponse Send(Action<Action<NetResponse>> send)
    {
        NetResponse? r = null;
        send(x => r = x);
        Until(() => r != null);
        Assert.True(r.HasValue, "no reply");
        return r.Value;
    }

    // The server stand-in's records, by user id.
    public static Dictionary<string, Player> Players =>
        (Dictionary<string, Player>)typeof(Handlers).GetField("players", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameRun.Server.State);

    // A phone whose player finished the tutorial (with these PlayerPrefs strings) and exists on the server; returns the
    // server's record of them.
    public static Player NewPlayer(string data, params (string key, string value)[] prefs)
    {
        Fresh(data);
        PlayerPrefs.SetInt(PlayerPreferDefine.CompleteGuide, 1);
        foreach (var (k, v) in prefs) PlayerPrefs.SetString(k, v);
        PlayerPrefs.Save();
        Login();
        return Players[UserData.GetInstance().user_id];
    }

    public static string Login()
    {
        NetResponse r = Send(HttpNetWork.GetInstance().Login);
        Assert.False(r.IsError, "login: " + r.Error + " " + r.Data);
        UserData.GetInstance().JsonToUserData(r.Data);
        return r.Data;
    }

    public static GameObject UIRoot()
    {
        var root = new GameObject("uiroot");
        root.AddComponent<UnityEngine.UI.CanvasScaler>();
        root.AddComponent<UIManager>();
        return root;
    }

    public static T Open<T>(UIWindowName name) where T : BaseWindow
    {
        BaseWindow w = null;
        UIManager.Instance.PushWindow(name, false, true, x => w = x);
        Until(() => w != null);
        return (T)w;
    }
}

using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the README starts it: the host program against the game server stand-in (hosted here), with
// its own data folder; the commands go to its stdin and its output comes back.
public static class GameRun
{
    static GameServer server;

    public static GameServer Server => server ??= GameServer.Start(0);

    public static string NewData()
    {
        string dir = Path.Combine(Path.GetTempPath(), "archery-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // A new phone whose player finished the tutorial (the server meets them at their first login).
    public static string PastTutorial()
    {
        string data = NewData();
        File.WriteAllText(Path.Combine(data, "playerprefs.json"), "{\"ints\":{\"CompleteGuide\":1}}");
        return data;
    }

    // What the phone saved (PlayerPrefs' file).
    public static Newtonsoft.Json.Linq.JObject Prefs(string data) => Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")));

    public static string Play(string data, params string[] commands) => PlayAt(Server.BaseUrl, data, commands);

    // The game as the README starts it, its stdin and output redirected.
    public static Process StartHost(string serverUrl, string data)
    {
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        psi.Environment["GAME_SERVER"] = serverUrl;
        psi.Environment["GAME_DATA"] = data;
        return Process.Start(psi);
    }

    public static string PlayAt(string serverUrl, string data, params string[] commands)
    {
        using Process p = StartHost(serverUrl, data);
        var err = p.StandardError.ReadToEndAsync();
        foreach (string c in commands) p.StandardInput.WriteLine(c);
        p.StandardInput.WriteLine("quit");
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        Assert.True(p.WaitForExit(120000), "the game did not end");
        return output + err.Result;
    }
}

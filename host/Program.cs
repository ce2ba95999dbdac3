// The host's start: reads commands from stdin, one a line, and prints what each does.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Debug.Quiet = Array.IndexOf(args, "--log") < 0;
        var host = new GameHost();
        host.Start();
        host.Wait(0.2f);
        Console.WriteLine(host.Screen());
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try { Console.WriteLine(host.Execute(line)); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
        return 0;
    }
}

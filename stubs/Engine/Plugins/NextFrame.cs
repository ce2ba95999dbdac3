// Stand-in helper for the plug-ins and the phone's shell: runs their answers on the next frame (EngineLoop.Ticked).
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class NextFrame
{
    static List<Action> queue = new List<Action>();

    static NextFrame() { EngineLoop.Ticked += Run; }

    internal static void Post(Action action) { queue.Add(action); }

    internal static void Clear() { queue.Clear(); }

    static void Run()
    {
        if (queue.Count == 0) return;
        List<Action> now = queue;
        queue = new List<Action>();
        foreach (Action a in now)
        {
            try { a(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }
    }
}

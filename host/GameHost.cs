// The host: builds the first scene as Unity loads it, runs the frame loop and carries out the commands the README lists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameHost
{
    /// <summary>
    /// Set by Start; Screen and Find begin at this object, and PathOf stops at it, so Start must
    /// run before any other member is used.
    /// </summary>
    public GameObject UIRoot;

    // The first scene: the main camera, "uiroot" (CanvasScaler, UIManager) and the scene root carrying the start class.
    public void Start()
    {
        GameObject cam = new GameObject("Main Camera");
        // The MainCamera tag is what lets Camera.main find this camera.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        UIRoot = new GameObject("uiroot");
        UIRoot.AddComponent<CanvasScaler>();
        UIRoot.AddComponent<UIManager>();
        new GameObject("scene").AddComponent<GameStart>();
        EngineLoop.Step();
    }

    // Runs game time.
    public void Wait(float seconds)
    {
        // Seconds become a whole number of frames, rounded up; the 1e-4 keeps float error from
        // adding a frame. With a FrameTime of 0.02, 0.1 s might divide to 5.0000001, which would
        // round up to 6; subtracting 1e-4 first gives 5. Zero or negative seconds run no frame.
        int frames = (int)Math.Ceiling(seconds / EngineLoop.FrameTime - 1e-4);
        // Stops early once a quit has been requested.
        for (int i = 0; i < frames && !Application.QuitRequested; i++) Frame();
    }

    // One frame; while a network reply is on its way, the frame waits for it.
    public static void Frame()
    {
        // Polls every 5 ms, at most 2000 times (about 10 s), while requests are pending; after
        // that the frame steps anyway.
        for (int n = 0; EngineLoop.PendingRequests > 0 && n < 2000; n++) System.Threading.Thread.Sleep(5);
        EngineLoop.Step();
    }

    public string Execute(string line)
    {
        // Splits into at most three parts, so the third part keeps the rest of the line with its
        // spaces (the text for type, the arguments for call).
        string[] p = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and prints an empty line.
        if (p.Length == 0) return "";
        switch (p[0])
        {
            // "frames N" runs N single-frame waits; a missing or non-numeric N throws to the
            // caller.
            case "frames": for (int i = int.Parse(p[1]); i > 0; i--) Wait(EngineLoop.FrameTime); return "frame " + EngineLoop.Frame;
            // The invariant culture makes "0.5" parse the same under any locale.
            case "wait": Wait(float.Parse(p[1], CultureInfo.InvariantCulture)); return "frame " + EngineLoop.Frame;
            case "screen": return Screen();
            case "click": return Click(p[1]);
            case "type": return Type(p[1], p.Length > 2 ? p[2] : "");
            case "drag": return Drag(p[1], int.Parse(p[2]));
            case "call": return Call(p[1], p.Length > 2 ? p[2] : null);
            case "touch":
                // touch needs four tokens (phase, x, y), so the line is split again without the
                // three-part limit; any phase word other than down or up counts as a move.
                string[] t = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                TouchPhase phase = t[1] == "down" ? TouchPhase.Began : t[1] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
                Input.SetTouch(phase, new Vector2(float.Parse(t[2], CultureInfo.InvariantCulture), float.Parse(t[3], CultureInfo.InvariantCulture)));
                Wait(EngineLoop.FrameTime);
                return "touch " + t[1];
            case "focus":
                // "focus true|false [text]": the optional rest of the line goes to
                // AndroidShell.OpenLink before the focus change is sent.
                if (p.Length > 2) AndroidShell.OpenLink(p[2]);
                EngineLoop.SendApplicationFocus(bool.Parse(p[1])); Wait(EngineLoop.FrameTime); return "focus " + p[1];
            case "quit": Application.Quit(); return "quit";
        }
        // An unknown command is reported in the reply instead of throwing.
        return "unknown command: " + p[0];
    }

    // The window stack, top first, then what a player sees under uiroot.
    public string Screen()
    {
        var sb = new StringBuilder("windows:");
        foreach (BaseWindow w in Windows()) sb.Append(' ').Append(w.WindowName);
        sb.AppendLine();
        // Components are visited in hierarchy order, so the listing follows the UI tree; uiroot's
        // own components match none of the types below.
        foreach (Component c in UIRoot.GetComponentsInChildren<Component>())
        {
            if (!c.gameObject.activeInHierarchy) continue;
            if (c is Text tx) sb.AppendLine("  text   " + PathOf(c.transform) + " = " + tx.text);
            else if (c is InputField f) sb.AppendLine("  input  " + PathOf(c.transform) + " = " + f.text);
            else if (c is Button b) sb.AppendLine("  button " + PathOf(c.transform) + (b.interactable ? "" : " (off)"));
            else if (c is Toggle g) sb.AppendLine("  toggle " + PathOf(c.transform) + (g.isOn ? " [x]" : " [ ]"));
            else if (c is SwapToggle w) sb.AppendLine("  swap   " + PathOf(c.transform) + (w.IsOn ? " [x]" : " [ ]"));
        }
        // Drops the newline after the last entry.
        return sb.ToString().TrimEnd();
    }

    public List<BaseWindow> Windows()
    {
        // Reads UIManager's private panelStack through reflection, so it depends on that field
        // keeping its name and its Stack<BaseWindow> type; a Stack enumerates from the top, which
        // gives the top-first order.
        var f = typeof(UIManager).GetField("panelStack", BindingFlags.NonPublic | BindingFlags.Instance);
        var stack = UIManager.Instance == null ? null : (Stack<BaseWindow>)f.GetValue(UIManager.Instance);
        // With no UIManager instance the list is empty; null entries in the stack are skipped.
        return stack == null ? new List<BaseWindow>() : stack.Where(w => w != null).ToList();
    }

    string PathOf(Transform t)
    {
        var names = new List<string>();
        for (; t != null && t != UIRoot.transform; t = t.parent)
        {
            // The second and later of same-named siblings (a list's cells) are told apart as NAME#2, NAME#3...
            int k = 1;
            // Counts the earlier siblings with the same name, inactive ones included, which Find
            // counts in the same way. Three children named Cell become Cell, Cell#2 and Cell#3.
            for (int i = 0; i < t.GetSiblingIndex(); i++) if (t.parent.GetChild(i).name == t.name) k++;
            names.Insert(0, k > 1 ? t.name + "#" + k : t.name);
        }
        return string.Join("/", names);
    }

    /// <summary>
    /// The inverse of PathOf: a part with a numeric #k suffix picks the k-th direct child with that
    /// name, and any other part goes to Transform.Find as written. A k of 1 or less picks the first
    /// one, and once a part is not found the path stays null. A missing or inactive object throws,
    /// so commands act only on what Screen can list.
    /// </summary>
    Transform Find(string path)
    {
        Transform t = UIRoot.transform;
        foreach (string part in path.Split('/'))
        {
            int hash = part.LastIndexOf('#');
            if (t == null || hash < 0 || !int.TryParse(part.Substring(hash + 1), out int k)) { t = t?.Find(part); continue; }
            Transform parent = t;
            t = Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(c => c.name == part.Substring(0, hash)).Skip(k - 1).FirstOrDefault();
        }
        if (t == null || !t.gameObject.activeInHierarchy) throw new ArgumentException("not on screen: " + path);
        return t;
    }

    string Click(string path)
    {
        Transform t = Find(path);
        // A SwapToggle wins; a Toggle is pressed only when the object has no Button; otherwise the
        // Button is pressed, and an object with none of the three throws.
        Toggle g = t.GetComponents<Toggle>().FirstOrDefault();
        SwapToggle w = t.GetComponents<SwapToggle>().FirstOrDefault();
        if (w != null) w.OnPointerDown(null);
        else if (g != null && t.GetComponents<Button>().Length == 0) g.Press();
        else t.GetComponent<Button>().Press();
        // One frame lets the click's effects appear before the reply.
        Wait(EngineLoop.FrameTime);
        return "clicked " + path;
    }

    // A finger swiping a UI object (a page view) DX pixels sideways at a steady 2 pixels a frame, then lifting.
    string Drag(string path, int dx)
    {
        Transform t = Find(path);
        var e = new PointerEventData(null);
        foreach (IBeginDragHandler h in t.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(e);
        // The frame runs after each step. For dx = 5 the steps are 2, 2, 1 with positions 2, 4, 5,
        // over three frames; for dx = 0 only the begin and end handlers run. Only handlers on the
        // object itself are called.
        for (int moved = 0; moved != dx; Wait(EngineLoop.FrameTime))
        {
            int step = Math.Sign(dx) * Math.Min(2, Math.Abs(dx - moved));
            moved += step;
            e.delta = new Vector2(step, 0);
            e.position = new Vector2(moved, 0);
            foreach (IDragHandler h in t.GetComponents<IDragHandler>()) h.OnDrag(e);
        }
        foreach (IEndDragHandler h in t.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
        Wait(EngineLoop.FrameTime);
        return "dragged " + path;
    }

    string Type(string path, string text)
    {
        Find(path).GetComponent<InputField>().Type(text);
        Wait(EngineLoop.FrameTime);
        return "typed " + path;
    }

    // WINDOW.METHOD [ARGS]: a public handler of an open window (or any live component by type name), as its button calls it.
    string Call(string target, string args)
    {
        // The method name follows the last dot, so "HomeWindow.OnClick" gives owner HomeWindow and
        // method OnClick; a target with no dot throws.
        int dot = target.LastIndexOf('.');
        string owner = target.Substring(0, dot), method = target.Substring(dot + 1);
        // Open windows are searched first, by type name or GameObject name, then MonoBehaviours
        // under uiroot and under the "scene" object, by type name only.
        Component c = Windows().Cast<Component>().FirstOrDefault(w => w.GetType().Name == owner || w.gameObject.name == owner)
            ?? UIRoot.GetComponentsInChildren<MonoBehaviour>().Concat(GameObject.Find("scene").GetComponentsInChildren<MonoBehaviour>())
                .FirstOrDefault(m => m.GetType().Name == owner);
        if (c == null) throw new ArgumentException("not open: " + owner);
        // Arguments are split on single spaces, and their number has to match a public method's
        // parameter count exactly, or First throws.
        string[] a = string.IsNullOrEmpty(args) ? new string[0] : args.Split(' ');
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).First(x => x.Name == method && x.GetParameters().Length == a.Length);
        // A number given to an object parameter goes as an int (the handlers cast it back).
        object[] vals = m.GetParameters().Select((pi, i) => pi.ParameterType.IsEnum ? Enum.Parse(pi.ParameterType, a[i])
            : pi.ParameterType == typeof(object) && int.TryParse(a[i], out int n) ? n : Convert.ChangeType(a[i], pi.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        // Enum arguments are parsed by name, and everything else goes through Convert.ChangeType
        // with the invariant culture. An exception inside the handler comes wrapped, which is why
        // Program prints the inner message.
        object r = m.Invoke(c, vals);
        // A handler that returns an IEnumerator is a coroutine; it runs only when started on the
        // component.
        if (r is System.Collections.IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
        Wait(EngineLoop.FrameTime);
        return "called " + target;
    }
}

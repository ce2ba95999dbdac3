// Stand-in only (no Unity counterpart): the frame loop that does Unity's player loop, and the script message calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        static readonly List<(MonoBehaviour mb, string method, double at, int frame)> invokes = new List<(MonoBehaviour, string, double, int)>();
        internal static readonly List<ResourceRequest> loading = new List<ResourceRequest>();

        public static float FrameTime { get; set; } = 1f / 30f;
        public static int Frame { get; private set; }
        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static event Action Ticked;
        // Web requests still on their way (the host waits for them before the next frame).
        public static int PendingRequests => Networking.HttpJob.Running;

        // One frame: time, loads finishing, Start, Update, coroutines, Invoke, LateUpdate, Ticked, end of frame, Destroy.
        public static void Step()
        {
            Frame++;
            // Each Step advances time by the fixed FrameTime rather than by the measured frame
            // duration that Unity's player loop uses, and it has no physics, fixed-update or
            // rendering stages.
            Time.Advance(FrameTime);
            foreach (ResourceRequest r in loading.ToArray()) r.isDone = true;
            loading.Clear();
            RunStarts();
            Broadcast(Messages.Update, true);
            Coroutines.Resume(false);
            RunInvokes();
            Broadcast(Messages.LateUpdate, true);
            try { Ticked?.Invoke(); } catch (Exception e) { LogException(e); }
            Coroutines.Resume(true);
            RunDestroys();
        }

        public static void SendApplicationFocus(bool focus) => Broadcast(Messages.OnApplicationFocus, false, focus);
        public static void SendApplicationPause(bool pause) => Broadcast(Messages.OnApplicationPause, false, pause);

        // Destroys every object and clears the loop's state, so a test starts fresh.
        public static void Reset()
        {
            for (int pass = 0; pass < 3 && GameObject.all.Count > 0; pass++)
                foreach (GameObject g in GameObject.all.ToArray())
                    if (!g.lcDestroyed && g.t.parentT == null) DestroyNow(g);
            foreach (GameObject g in GameObject.all.ToArray()) { foreach (Component c in g.comps) c.LcDestroyed(); g.LcDestroyed(); }
            GameObject.all.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            loading.Clear();
            Coroutines.running.Clear();
            Resources.Clear();
            Time.Clear();
            Networking.HttpJob.Clear();
            NextFrame.Clear();
            Frame = 0;
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.lcStarted || !mb.lcOn || mb.lcDestroyed) continue;
                    mb.lcStarted = any = true;
                    Send(mb, Messages.Start);
                }
            }
        }

        static void Broadcast(Messages.Kind kind, bool startedOnly, params object[] args)
        {
            behaviours.RemoveAll(b => b.lcDestroyed);
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.lcOn && !mb.lcDestroyed && (mb.lcStarted || !startedOnly)) Send(mb, kind, args);
        }

        internal static void Send(MonoBehaviour mb, Messages.Kind kind, params object[] args)
        {
            MethodInfo m = Messages.Get(mb.GetType(), kind);
            if (m != null) Call(mb, m, args.Length == 0 ? null : args);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (Exception e) { LogException(e); return null; }
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string trace = string.Join("\n", Array.FindAll((e.StackTrace ?? "").Split('\n'), l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")));
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + trace.TrimEnd());
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay) => invokes.Add((mb, method, Time.now + delay, Frame));

        internal static void CancelInvoke(MonoBehaviour mb, string method) =>
            invokes.RemoveAll(i => i.mb == (object)mb && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.mb.lcDestroyed) { invokes.Remove(i); continue; }
                if (i.frame >= Frame || Time.now + 1e-5 < i.at || !invokes.Remove(i)) continue;
                MethodInfo m = Messages.Find(i.mb.GetType(), i.method, null);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.mb, m, m.GetParameters().Length == 0 ? null : new object[1]);
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay <= 0f && destroyQueue.Exists(d => d.obj == (object)obj && d.at <= Time.now)) return;
            destroyQueue.Add((obj, Time.now + delay));
        }

        static void RunDestroys()
        {
            foreach (var d in destroyQueue.ToArray())
            {
                if (d.at > Time.now + 1e-5) continue;
                destroyQueue.Remove(d);
                if (!d.obj.lcDestroyed) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject g:
                    if (g.activeInHierarchy) g.Propagate(false);
                    g.t.parentT?.children.Remove(g.t);
                    Finish(g);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        mb.LcDeactivate();
                        mb.StopAllCoroutines();
                        if (mb.lcAwoken) Send(mb, Messages.OnDestroy);
                    }
                    c.gameObj?.comps.Remove(c);
                    c.LcDestroyed();
                    break;
                default:
                    obj.LcDestroyed();
                    break;
            }
        }

        static void Finish(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.lcDestroyed)
                {
                    mb.StopAllCoroutines();
                    if (mb.lcAwoken) Send(mb, Messages.OnDestroy);
                }
            foreach (Transform ch in g.t.children.ToArray()) Finish(ch.gameObj);
            foreach (Component c in g.comps) c.LcDestroyed();
            g.LcDestroyed();
        }
    }

    // Finds and caches the script messages (Awake, Update, ...) on each type, private ones and inherited ones too.
    internal static class Messages
    {
        /// <summary>
        /// There is no FixedUpdate kind, so a script's FixedUpdate method is never called in this
        /// stub, whereas Unity calls it on its fixed timestep.
        /// </summary>
        internal enum Kind { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationFocus, OnApplicationPause }
        internal const Kind Awake = Kind.Awake, OnEnable = Kind.OnEnable, Start = Kind.Start, Update = Kind.Update,
            LateUpdate = Kind.LateUpdate, OnDisable = Kind.OnDisable, OnDestroy = Kind.OnDestroy,
            OnApplicationFocus = Kind.OnApplicationFocus, OnApplicationPause = Kind.OnApplicationPause;

        static readonly Dictionary<(Type, Kind), MethodInfo> cache = new Dictionary<(Type, Kind), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Get(Type type, Kind kind)
        {
            if (cache.TryGetValue((type, kind), out MethodInfo m)) return m;
            int n = kind >= Kind.OnApplicationFocus ? 1 : 0;
            m = Lookup(type, kind.ToString(), p => p.Length == n && (n == 0 || p[0].ParameterType == typeof(bool)));
            cache[(type, kind)] = m;
            return m;
        }

        // A method taking no argument, or one the value fits.
        internal static MethodInfo Find(Type type, string name, object value) =>
            Lookup(type, name, p => p.Length == 0 || (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value))));

        static MethodInfo Lookup(Type type, string name, Func<ParameterInfo[], bool> fits)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && fits(m.GetParameters())) return m;
            return null;
        }
    }
}

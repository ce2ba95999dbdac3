// Stands in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> comps = new List<Component>();
        internal Transform t;
        bool _active = true;
        internal bool isAsset;
        internal bool blank;
        internal Newtonsoft.Json.Linq.JObject node;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }

        internal GameObject(string name, bool rect, bool asset)
        {
            this.name = name;
            isAsset = asset;
            t = rect ? new RectTransform() : new Transform();
            t.gameObj = this;
            comps.Add(t);
            all.Add(this);
        }

        public Transform transform => t;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => _active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform x = t; x != null; x = x.parentT)
                {
                    if (!x.gameObj._active) return false;
                    if (x.parentT == null) return !x.gameObj.isAsset && !lcDestroyed;
                }
                return false;
            }
        }

        // Active along the parent chain, asset or not (what GetComponentInChildren looks at).
        internal bool activeInTree
        {
            get { for (Transform x = t; x != null; x = x.parentT) if (!x.gameObj._active) return false; return true; }
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        internal void SetActiveRaw(bool value) => _active = value;

        // Runs OnEnable (and a first Awake) or OnDisable down the part of the tree that changed state.
        internal void Propagate(bool on)
        {
            foreach (Component c in comps.ToArray())
            {
                if (on && c is Animator an && an.enabled && activeInHierarchy) an.OnBecameActive();
                if (!(c is MonoBehaviour mb) || mb.lcDestroyed) continue;
                if (on)
                {
                    if (!activeInHierarchy) return;
                    mb.LcActivate();
                }
                else
                {
                    mb.LcDeactivate();
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform ch in t.children.ToArray())
                if (ch.gameObj._active && !ch.gameObj.lcDestroyed && (!on || activeInHierarchy)) ch.gameObj.Propagate(on);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => AddComponent(type, true);

        // With RequireComponent's companions, and a RectTransform for UI types; Awake/OnEnable if asked and active.
        internal Component AddComponent(Type type, bool activate)
        {
            if (type == typeof(Transform)) return t;
            if (type == typeof(RectTransform)) return MakeRect();
            for (Type b = type; b != null; b = b.BaseType)
                foreach (CustomAttributeData a in b.GetCustomAttributesData())
                    if (a.AttributeType.Name == "RequireComponent")
                        foreach (CustomAttributeTypedArgument arg in a.ConstructorArguments)
                            if (arg.Value is Type rt && !HasComponent(rt)) AddComponent(rt, activate);
            if (type.Namespace != null && type.Namespace.StartsWith("UnityEngine.UI")) MakeRect();
            Component c = AddRaw(type);
            if (activate && c is MonoBehaviour mb && activeInHierarchy) mb.LcActivate();
            return c;
        }

        bool HasComponent(Type type)
        {
            foreach (Component c in comps) if (!c.lcDestroyed && type.IsInstanceOfType(c)) return true;
            return false;
        }

        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObj = this;
            comps.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
            return c;
        }

        internal RectTransform MakeRect()
        {
            if (t is RectTransform r) return r;
            r = new RectTransform();
            r.TakeOver(t);
            comps[comps.IndexOf(t)] = r;
            t.lcDestroyed = true;
            t = r;
            return r;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (!c.lcDestroyed && type.IsInstanceOfType(c)) return c;
            if (blank && !lcDestroyed) return Blank.Supply(this, type);
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in comps) if (!c.lcDestroyed && c is T x) list.Add(x);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = Search<T>(t, includeInactive);
            if (found == null && blank && !lcDestroyed) return (T)(object)Blank.Supply(this, typeof(T));
            return found;
        }

        static T Search<T>(Transform x, bool includeInactive)
        {
            if (!includeInactive && !x.gameObj.activeInTree) return default;
            foreach (Component c in x.gameObj.comps) if (!c.lcDestroyed && c is T v) return v;
            foreach (Transform ch in x.children) { T v = Search<T>(ch, includeInactive); if (v != null) return v; }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(t, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform x, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !x.gameObj.activeInTree) return;
            foreach (Component c in x.gameObj.comps) if (!c.lcDestroyed && c is T v) list.Add(v);
            foreach (Transform ch in x.children) Collect(ch, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform x = t; x != null; x = x.parentT)
                if (x.gameObj.activeInTree) foreach (Component c in x.gameObj.comps) if (!c.lcDestroyed && c is T v) return v;
            return default;
        }

        // Active objects only; "a/b" walks down from an object named a ("/a/b": a must be a root).
        public static GameObject Find(string name)
        {
            string first = name, rest = null;
            bool rootOnly = name.StartsWith("/");
            if (rootOnly) name = name.Substring(1);
            int slash = name.IndexOf('/');
            if (slash >= 0) { first = name.Substring(0, slash); rest = name.Substring(slash + 1); } else first = name;
            foreach (GameObject g in all.ToArray())
            {
                if (g.lcDestroyed || g.name != first || (rootOnly && g.t.parentT != null) || !g.activeInHierarchy) continue;
                if (rest == null) return g;
                Transform f = g.t.FindPath(rest, false);
                if (f != null && f.gameObj.activeInHierarchy) return f.gameObj;
            }
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        /// <summary>
        /// Receivers are found whether or not the object is activeInHierarchy, whereas Unity sends
        /// no messages to inactive GameObjects.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in comps.ToArray())
            {
                if (!(c is MonoBehaviour) || c.lcDestroyed) continue;
                MethodInfo m = Messages.Find(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                EngineLoop.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        internal override void LcDestroyed()
        {
            base.LcDestroyed();
            all.Remove(this);
        }
    }
}

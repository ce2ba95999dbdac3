// Stand-in only: blank objects built from the prefab manifest; their serialized references are filled with blank children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Blank
    {
        const int MaxDepth = 6;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();
        static int scanned;

        // A manifest entry: { "components": [...], "layer", "values", "arrays", "children", "active" } or a plain list of components.
        internal static JObject Normalize(JToken t) =>
            t is JArray a ? new JObject { ["components"] = a } : t as JObject ?? new JObject();

        internal static GameObject Template(string name, JObject node) => Build(name, node, null);

        static GameObject Build(string name, JObject node, Transform parent)
        {
            var g = new GameObject(name, true, parent == null) { blank = true, node = node };
            if (parent != null) g.t.SetParent(parent, false);
            if (node["layer"] is JValue layer) g.layer = layer.Type == JTokenType.Integer ? (int)layer : LayerMask.NameToLayer((string)layer);
            foreach (JToken c in node["components"] ?? new JArray())
            {
                Type t = FindType((string)c);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) Debug.LogError("Prefab manifest: no component type " + c);
                else g.AddComponent(t, false);
            }
            if (node["children"] is JObject kids)
                foreach (JProperty p in kids.Properties()) Build(p.Name, Normalize(p.Value), g.t);
            foreach (Component c in g.comps.ToArray()) if (!(c is Transform)) Fill(c, node, 0, new List<Type>());
            if (node["values"] is JObject values)
                foreach (JProperty p in values.Properties()) SetValue(g, p.Name, p.Value);
            if (node["active"] is JValue on && on.Type == JTokenType.Boolean && !(bool)on) g.SetActive(false);
            return g;
        }

        // A blank child made on first use (Find, GetChild, a serialized field).
        internal static GameObject Child(GameObject parent, string name)
        {
            var g = new GameObject(name, parent.t is RectTransform, false) { blank = true };
            g.node = parent.node?["children"]?[name] is JToken n ? Normalize(n) : null;
            g.t.SetParent(parent.t, false);
            return g;
        }

        // The component a blank object makes when asked for one it lacks (null for a type that can't be made).
        internal static Component Supply(GameObject g, Type type)
        {
            if (type == typeof(RectTransform)) return g.MakeRect();
            Type t = Concrete(type);
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t == typeof(Transform)) return null;
            Component c = g.AddComponent(t, false);
            Fill(c, g.node, 0, new List<Type>());
            if (c is MonoBehaviour mb && g.activeInHierarchy) mb.LcActivate();
            return c;
        }

        internal static bool IsArt(Type t) => typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && t != typeof(GameObject)
            && !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(TextAsset);

        static bool IsRef(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || IsArt(t);

        static void Fill(Component c, JObject node, int depth, List<Type> chain)
        {
            chain = new List<Type>(chain) { c.GetType() };
            foreach (FieldInfo f in Cloner.Fields(c.GetType(), true))
            {
                Type ft = f.FieldType;
                object cur = f.GetValue(c);
                Type elem = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                if (IsRef(ft))
                {
                    // A reference field that is unset and has no entry in the manifest's "values"
                    // gets a component, child object or blank asset here when one can be made,
                    // where Unity leaves an unassigned serialized reference null.
                    if (!(cur is Object o && o) && node?["values"]?[c.GetType().Name + "." + f.Name] == null) f.SetValue(c, Ref(c.gameObj, f.Name, ft, depth, chain, f.DeclaringType.Assembly == typeof(Object).Assembly));
                }
                else if (elem != null && (cur == null || ((ICollection)cur).Count == 0 || node?["arrays"]?[c.GetType().Name + "." + f.Name] != null))
                {
                    int n = node?["arrays"]?[c.GetType().Name + "." + f.Name] is JValue v ? (int)v : 0;
                    IList list = ft.IsArray ? Array.CreateInstance(elem, n) : (IList)Activator.CreateInstance(ft);
                    for (int i = 0; i < n; i++)
                    {
                        object e = IsRef(elem) ? Ref(c.gameObj, f.Name + "_" + i, elem, depth, chain, false) : New(elem);
                        if (ft.IsArray) list[i] = e; else list.Add(e);
                    }
                    f.SetValue(c, list);
                }
                else if (cur == null) f.SetValue(c, New(ft));
            }
        }

        // A fresh value as Unity's serializer makes one: "" for strings, an instance for [Serializable] classes.
        static object New(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (Cloner.IsCustom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return null;
        }

        // A stand-in's own reference (a Button's target graphic ...) takes a component of its object when there is one.
        static object Ref(GameObject owner, string name, Type ft, int depth, List<Type> chain, bool ownFirst)
        {
            if (IsArt(ft))
            {
                Type art = Concrete(ft);
                if (art == null) return null;
                var o = (Object)Activator.CreateInstance(art, true);
                o.name = name;
                return o;
            }
            if (ownFirst && typeof(Component).IsAssignableFrom(ft) && !typeof(Transform).IsAssignableFrom(ft))
                foreach (Component have in owner.comps) if (ft.IsInstanceOfType(have)) return have;
            GameObject child = (owner.t.FindPath(name, false) ?? Deep(owner.t, name))?.gameObj ?? Child(owner, name);
            if (ft == typeof(GameObject)) return child;
            if (ft == typeof(RectTransform)) return child.MakeRect();
            if (ft == typeof(Transform)) return child.t;
            foreach (Component have in child.comps) if (ft.IsInstanceOfType(have)) return have;
            Type t = Concrete(ft);
            if (t == null) return null;
            Component c = child.AddComponent(t, false);
            if (depth < MaxDepth && !chain.Contains(t)) Fill(c, child.node, depth + 1, chain);
            return c;
        }

        // A reference may name an object the manifest puts deeper ("children" below a child).
        static Transform Deep(Transform t, string name)
        {
            foreach (Transform ch in t.children) if ((ch.name == name ? ch : Deep(ch, name)) is Transform f) return f;
            return null;
        }

        static void SetValue(GameObject g, string key, JToken value)
        {
            int dot = key.LastIndexOf('.');
            string typeName = dot < 0 ? "" : key.Substring(0, dot), member = key.Substring(dot + 1);
            foreach (Component c in g.comps)
                for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    if (t.Name != typeName) continue;
                    for (Type d = c.GetType(); d != null; d = d.BaseType)
                    {
                        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                        if (d.GetField(member, all) is FieldInfo f) { f.SetValue(c, value.Type == JTokenType.String && (string)value == "^" ? Up(g, f.FieldType) : Convert(value, f.FieldType)); return; }
                        if (d.GetProperty(member, all) is PropertyInfo p && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType)); return; }
                    }
                }
            Debug.LogError("Prefab manifest: no member " + key + " on " + g.name);
        }

        // "^" in the manifest: the nearest ancestor's component of the field's type.
        static object Up(GameObject g, Type t)
        {
            for (Transform p = g.t.parent; p != null; p = p.parent)
                foreach (Component have in p.gameObj.comps) if (t.IsInstanceOfType(have)) return have;
            return null;
        }

        static object Convert(JToken v, Type t)
        {
            if (v.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t) && v.Type == JTokenType.String) return Resources.Load((string)v, t);
            if (v is JArray a)
            {
                if (t.IsArray)
                {
                    Array arr = Array.CreateInstance(t.GetElementType(), a.Count);
                    for (int i = 0; i < a.Count; i++) arr.SetValue(Convert(a[i], t.GetElementType()), i);
                    return arr;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (JToken e in a) list.Add(Convert(e, t.GetGenericArguments()[0]));
                    return list;
                }
                if (t.IsValueType && !t.IsPrimitive)
                {
                    object s = Activator.CreateInstance(t);
                    FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.FieldType == typeof(float)).ToArray();
                    for (int i = 0; i < a.Count && i < fs.Length; i++) fs[i].SetValue(s, (float)a[i]);
                    return s;
                }
            }
            if (t.IsEnum && v.Type == JTokenType.String) return Enum.Parse(t, (string)v, true);
            return v.ToObject(t);
        }

        // A component/asset type by short or full name: the game's (global namespace) first.
        internal static Type FindType(string name)
        {
            if (name == null) return null;
            Scan();
            if (!types.ContainsKey(name))
            {
                foreach (AssemblyName r in Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? new AssemblyName[0])
                    try { Assembly.Load(r); } catch (Exception) { }
                Scan();
            }
            return types.TryGetValue(name, out Type found) ? found : null;
        }

        static void Scan()
        {
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            if (scanned == asms.Length) return;
            scanned = asms.Length;
            string engine = typeof(Object).Assembly.GetName().Name;
            foreach (Assembly asm in asms)
            {
                if (asm != typeof(Object).Assembly && !asm.GetReferencedAssemblies().Any(n => n.Name == engine)) continue;
                Type[] ts;
                try { ts = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                foreach (Type t in ts)
                {
                    if (!typeof(Object).IsAssignableFrom(t)) continue;
                    types[t.FullName] = t;
                    if (!types.TryGetValue(t.Name, out Type had) || (had.Namespace != null && t.Namespace == null)) types[t.Name] = t;
                }
            }
        }

        // The type itself, or for an abstract stand-in base (Graphic, Collider ...) its first concrete subclass by name.
        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            if (concrete.TryGetValue(t, out Type c)) return c;
            if (t.Assembly == typeof(Object).Assembly && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && !t.IsInterface)
                c = t.Assembly.GetTypes().Where(x => t.IsAssignableFrom(x) && !x.IsAbstract && !x.ContainsGenericParameters)
                    .OrderBy(x => x.Name, StringComparer.Ordinal).FirstOrDefault();
            return concrete[t] = c;
        }
    }
}

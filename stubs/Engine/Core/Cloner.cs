// Stand-in only: Object.Instantiate's deep copy (serialized fields copied, references inside the copy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<(Type, bool), FieldInfo[]> fields = new Dictionary<(Type, bool), FieldInfo[]>();
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            switch (original)
            {
                case GameObject g:
                    return Tree(g, map);
                case Component c:
                    Tree(c.gameObj, map);
                    return map[c];
                default:
                    var o = (Object)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, o, map, 0);
                    o.name = original.name + "(Clone)";
                    return o;
            }
        }

        static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject root = Build(src, null, map);
            foreach (KeyValuePair<Object, Object> p in new List<KeyValuePair<Object, Object>>(map))
                if (p.Key is Component c && !(c is Transform)) CopyFields(p.Key, p.Value, map, 0);
            root.name = src.name + "(Clone)";
            root.isAsset = false;
            if (root.activeSelf) root.Propagate(true);
            return root;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var d = new GameObject(src.name, src.t is RectTransform, parent == null)
            { layer = src.layer, tag = src.tag, blank = src.blank, node = src.node, hideFlags = src.hideFlags };
            d.SetActiveRaw(src.activeSelf);
            d.t.CopyFrom(src.t);
            map[src] = d;
            map[src.t] = d.t;
            if (parent != null) { d.t.parentT = parent; parent.children.Add(d.t); }
            foreach (Component c in src.comps)
            {
                if (c is Transform || c.lcDestroyed) continue;
                Component n = d.AddRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).lcEnabled = b.lcEnabled;
                map[c] = n;
            }
            foreach (Transform ch in src.t.children) if (!ch.gameObj.lcDestroyed) Build(ch.gameObj, d.t, map);
            return d;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType(), false))
            {
                object v = Copy(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) list.Add(Copy(e, map, depth));
                    return list;
            }
            // A struct is copied as one value, so an Object reference held in a [Serializable]
            // struct still points into the original hierarchy, whereas Unity's Instantiate remaps
            // such references to the copy too.
            if (v.GetType().IsValueType) return v;
            if (depth > 8 || !IsCustom(v.GetType())) return Skip;
            object n = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        // A [Serializable] class of the game or the stand-ins (not a framework type, not a delegate).
        internal static bool IsCustom(Type t) => t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
            && t.Assembly != typeof(object).Assembly && !t.Assembly.GetName().Name.StartsWith("System") && !typeof(Object).IsAssignableFrom(t);

        static bool Copyable(Type t)
        {
            if (t.IsArray) return Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsCustom(t);
        }

        // Fields Unity serializes (public, or [SerializeField]; not readonly/[NonSerialized]); for a copy, every
        // field the stand-ins declare, so their state travels too. The core classes' own fields are left out.
        internal static FieldInfo[] Fields(Type type, bool serializedOnly)
        {
            if (fields.TryGetValue((type, serializedOnly), out FieldInfo[] fs)) return fs;
            var list = new List<FieldInfo>();
            Assembly engine = typeof(Object).Assembly;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool all = !serializedOnly && t.Assembly == engine;
                    bool serialized = !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
                    if ((all || serialized) && Copyable(f.FieldType)) list.Add(f);
                }
            return fields[(type, serializedOnly)] = list.ToArray();
        }
    }
}

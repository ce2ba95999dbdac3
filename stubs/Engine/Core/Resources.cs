// Stands in for UnityEngine.Resources, TextAsset and ScriptableObject: assets read from EngineLoop.ResourcesRoot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string str;
        byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { str = text; }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text => str ??= new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data ??= Encoding.UTF8.GetBytes(str);
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This only constructs the object, while Unity's CreateInstance also calls the new
        /// object's Awake and OnEnable, which this stub never sends.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public static class Resources
    {
        static readonly string[] textExts = { ".json", ".txt", ".bytes", ".xml", ".csv", ".yaml", ".html", ".htm", ".fnt" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, JObject> manifest;
        static Dictionary<string, string> names;
        static Dictionary<string, string> files;
        static string indexedRoot;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string key = Norm(path);
            Index();
            if (cache.TryGetValue(key + "|" + type.FullName, out Object hit) && hit) return hit;
            Object r = null;
            bool prefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (prefab && manifest.TryGetValue(key, out JObject node))
            {
                if (!cache.TryGetValue(key + "|prefab", out Object tpl) || !tpl)
                    cache[key + "|prefab"] = tpl = Blank.Template(names[key], node);
                r = typeof(Component).IsAssignableFrom(type) ? ((GameObject)tpl).GetComponent(type) : tpl;
            }
            if (r == null && (type == typeof(Object) || type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type))
                && files.TryGetValue(key, out string file))
                r = FromFile(file, type, LastSegment(path));
            if (r == null && type == typeof(Object) && key.Contains('/') && manifest.TryGetValue(key.Substring(0, key.LastIndexOf('/')) + "/*", out JObject folder)
                && Blank.FindType((string)folder["art"]) is Type art)
                type = art;
            if (r == null && Blank.IsArt(type))
            {
                r = (Object)Activator.CreateInstance(Blank.Concrete(type), true);
                r.name = LastSegment(path);
            }
            if (r != null) cache[key + "|" + type.FullName] = r;
            return r;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// The asset is loaded at once and isDone turns true at the start of the next
        /// EngineLoop.Step, whereas Unity loads in the background and finishes at no fixed frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var req = new ResourceRequest { asset = Load(path, type) };
            EngineLoop.loading.Add(req);
            return req;
        }

        /// <summary>
        /// Nothing is freed and the returned operation is already done, while Unity unloads assets
        /// that are no longer referenced and completes later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

        internal static void Clear()
        {
            cache.Clear();
            manifest = null;
            files = null;
        }

        static string Norm(string path) => path.Replace('\\', '/').Trim('/').ToLowerInvariant();
        static string LastSegment(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

        static Object FromFile(string file, Type type, string name)
        {
            byte[] data = File.ReadAllBytes(file);
            var asset = new TextAsset(data);
            Type so = typeof(ScriptableObject).IsAssignableFrom(type) ? type : null;
            if (file.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && asset.text.TrimStart().StartsWith("{")
                && JObject.Parse(asset.text)["m_Script"] is JValue script && Blank.FindType((string)script) is Type t
                && typeof(ScriptableObject).IsAssignableFrom(t) && type.IsAssignableFrom(t))
                so = t;
            if (so == null) return type == typeof(ScriptableObject) ? null : asset;
            ScriptableObject o = ScriptableObject.CreateInstance(so);
            JsonUtility.FromJsonOverwrite(asset.text, o);
            o.name = name;
            return o;
        }

        // Lists Resources/ once per root: text files by lower-case path without extension, and the prefab manifest
        // (a "folder/*": {"art": "Type"} entry gives the type of an untyped load of art in that folder).
        static void Index()
        {
            string root = EngineLoop.ResourcesRoot;
            if (files != null && indexedRoot == root) return;
            indexedRoot = root;
            files = new Dictionary<string, string>();
            manifest = new Dictionary<string, JObject>();
            names = new Dictionary<string, string>();
            if (!Directory.Exists(root)) return;
            foreach (string ext in textExts)
                foreach (string f in Directory.EnumerateFiles(root, "*" + ext, SearchOption.AllDirectories))
                {
                    string rel = Path.GetRelativePath(root, f);
                    files.TryAdd(Norm(rel.Substring(0, rel.Length - ext.Length)), f);
                }
            var lists = new List<string>(Directory.GetFiles(root, "prefabs*.json"));
            lists.Sort(StringComparer.Ordinal);
            foreach (string f in lists)
                foreach (JProperty p in JObject.Parse(File.ReadAllText(f)).Properties())
                {
                    manifest[Norm(p.Name)] = Blank.Normalize(p.Value);
                    names[Norm(p.Name)] = LastSegment(p.Name.Trim('/'));
                }
        }
    }
}

// Stand-in for UnityEngine.JsonUtility: Unity's serialization rules (public and [SerializeField] fields,
// [Serializable] nested types, arrays and List<T>, enums as numbers, no nulls) on Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw))
            {
                if (prettyPrint) { w.Formatting = Formatting.Indented; w.Indentation = 4; }
                WriteObject(w, obj, obj.GetType(), 0);
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            object o = FromJson(json, typeof(T));
            return o == null ? default : (T)o;
        }

        /// <summary>
        /// Unity refuses new instances of UnityEngine.Object types such as MonoBehaviour and points
        /// to FromJsonOverwrite, while this stub builds any type, through Activator or as an
        /// uninitialized object.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            JObject o = Parse(json);
            if (o == null) return null;
            object target = Create(type);
            Populate(o, target, type, 0);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            JObject o = Parse(json);
            if (o != null) Populate(o, objectToOverwrite, objectToOverwrite.GetType(), 0);
        }

        static JObject Parse(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JToken t;
            try
            {
                using var r = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
                t = JToken.ReadFrom(r);
                if (r.Read() && r.TokenType != JsonToken.Comment) throw new JsonReaderException("Unexpected content after the JSON value.");
            }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            if (t.Type == JTokenType.Null) return null;
            return t as JObject ?? throw new ArgumentException("JSON must represent an object type.");
        }

        static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static bool IsEngineObject(Type t) => t.FullName != "UnityEngine.Object" ? t.BaseType != null && IsEngineObject(t.BaseType) : true;

        static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        static Type ElementType(Type t) =>
            t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null)
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool IsCustom(Type t) =>
            !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
            && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
            && !typeof(Delegate).IsAssignableFrom(t) && !IsEngineObject(t);

        /// <summary>
        /// Fields whose type derives from UnityEngine.Object are left out here, where Unity writes
        /// such references as an instanceID.
        /// </summary>
        static bool IsSerializable(Type t)
        {
            if (IsPlain(t)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            Type e = ElementType(t);
            if (e != null) return ElementType(e) == null && !e.IsArray && (IsPlain(e) || IsCustom(e));
            return !t.IsArray && IsCustom(t);
        }

        static FieldInfo[] Fields(Type type) => fieldCache.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                if (!(b.Assembly == typeof(JsonUtility).Assembly && IsEngineObject(b))) chain.Insert(0, b);
            return chain.SelectMany(b => b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                .ToArray();
        });

        static void WriteObject(JsonWriter w, object obj, Type t, int depth)
        {
            if (obj is ISerializationCallbackReceiver cb) cb.OnBeforeSerialize();
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(t))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteValue((string)v ?? "");
            else if (t.IsEnum) w.WriteValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (t == typeof(bool)) w.WriteValue((bool)v);
            else if (t == typeof(float)) w.WriteValue((float)v);
            else if (t == typeof(double)) w.WriteValue((double)v);
            else if (t == typeof(ulong)) w.WriteValue((ulong)v);
            else if (t == typeof(char)) w.WriteValue((int)(char)v);
            else if (t.IsPrimitive) w.WriteValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (ElementType(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, item, e, depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Create(t), t, depth);
        }

        static void Populate(JObject o, object target, Type t, int depth)
        {
            foreach (FieldInfo f in Fields(t))
            {
                object cur = f.GetValue(target);
                if (o.TryGetValue(f.Name, out JToken tok)) f.SetValue(target, ReadValue(tok, f.FieldType, cur, depth + 1));
                else if (cur == null && !IsPlain(f.FieldType)) f.SetValue(target, ReadValue(null, f.FieldType, null, depth + 1));
            }
            if (target is ISerializationCallbackReceiver cb) cb.OnAfterDeserialize();
        }

        static object ReadValue(JToken tok, Type t, object cur, int depth)
        {
            if (cur == null && t.IsValueType) cur = Activator.CreateInstance(t);
            if (t == typeof(string))
            {
                if (tok == null || tok.Type == JTokenType.Null) return "";
                return tok is JValue sv ? Convert.ToString(sv.Value, CultureInfo.InvariantCulture) : cur;
            }
            if (IsPlain(t))
            {
                if (!(tok is JValue jv) || jv.Value == null) return cur;
                try
                {
                    if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(jv.Value, CultureInfo.InvariantCulture));
                    return Convert.ChangeType(jv.Value, t, CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { return cur; }
            }
            if (ElementType(t) is Type et)
            {
                var items = new List<object>();
                if (tok is JArray arr && depth <= MaxDepth) foreach (JToken it in arr) items.Add(ReadValue(it, et, null, depth + 1));
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object it in items) list.Add(it);
                return list;
            }
            object obj = cur ?? Create(t);
            if (tok is JObject jo && depth <= MaxDepth) Populate(jo, obj, t, depth);
            return obj;
        }
    }
}

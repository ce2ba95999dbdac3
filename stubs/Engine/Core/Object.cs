// Stands in for UnityEngine.Object: names, Unity's null (a lcDestroyed object == null), Instantiate, Destroy.
using System;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool lcDestroyed;

        public string name { get => LcGetName(); set => LcSetName(value); }
        public HideFlags hideFlags { get; set; }

        internal virtual string LcGetName() => _name;
        internal virtual void LcSetName(string value) => _name = value;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.lcDestroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }

        /// <summary>
        /// The body is empty in this stub, so the call has no effect, while Unity keeps the
        /// target's root object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void LcDestroyed() => lcDestroyed = true;
    }
}

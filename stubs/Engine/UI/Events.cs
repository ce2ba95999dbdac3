// Stands in for UnityEngine.Events: UnityAction and UnityEvent (listeners added from code).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Unlike Unity, listeners cannot be taken off here: there is no RemoveListener or
    /// RemoveAllListeners.
    /// </summary>
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.Events
{
    // A listener saved in the prefab: "Type.Method" or "Type.Method:arg", called on the first component of that
    // type on the object or its parents, with the saved argument or the event's own value.
    internal static class PersistentCall
    {
        public static void Run(Component from, string call, object value)
        {
            if (string.IsNullOrEmpty(call)) return;
            string[] parts = call.Split(':', 2);
            int dot = parts[0].LastIndexOf('.');
            string type = parts[0].Substring(0, dot), name = parts[0].Substring(dot + 1);
            Component target = null;
            for (Transform t = from.transform; t != null && target == null; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                    if (c.GetType().Name == type) { target = c; break; }
            if (target == null) { Debug.LogError("no " + type + " for " + call); return; }
            foreach (var m in target.GetType().GetMethods())
            {
                if (m.Name != name || m.GetParameters().Length > 1) continue;
                var ps = m.GetParameters();
                object arg = parts.Length > 1 ? parts[1] : value;
                object[] args = ps.Length == 0 ? new object[0]
                    : new[] { ps[0].ParameterType.IsEnum ? System.Enum.Parse(ps[0].ParameterType, arg.ToString()) : System.Convert.ChangeType(arg, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
                object r = m.Invoke(target, args);
                if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
                return;
            }
            Debug.LogError("no method " + call);
        }
    }
}

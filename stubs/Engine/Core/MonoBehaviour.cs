// Stands in for UnityEngine.MonoBehaviour: lifecycle state, coroutines and Invoke.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool lcAwoken, lcStarted, lcOn;

        internal void LcActivate()
        {
            if (!lcAwoken)
            {
                lcAwoken = true;
                EngineLoop.Send(this, Messages.Awake);
            }
            if (lcEnabled && !lcOn && !lcDestroyed && gameObj.activeInHierarchy)
            {
                lcOn = true;
                EngineLoop.Send(this, Messages.OnEnable);
            }
        }

        internal void LcDeactivate()
        {
            if (!lcOn) return;
            lcOn = false;
            EngineLoop.Send(this, Messages.OnDisable);
        }

        /// <summary>
        /// No activity check is made here, while Unity refuses to start a coroutine on an inactive
        /// GameObject and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be lcStarted: no such method on " + GetType().Name); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, r => r.root == routine);
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, r => r == routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, r => r.method == methodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, r => true);

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time);
        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);
    }
}

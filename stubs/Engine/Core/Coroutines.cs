// Stands in for Unity's yield instructions, Coroutine, AsyncOperation/ResourceRequest and the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        protected internal virtual bool KeepWaiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : YieldInstruction, IEnumerator
    {
        public abstract bool keepWaiting { get; }
        protected internal override bool KeepWaiting => keepWaiting;
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only 0 or 1 in this stub, unlike Unity, which reports values in between
        /// while an operation loads.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        protected internal override bool KeepWaiting => !isDone;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, EndOfFrame, Time, Realtime, Instruction }

        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait;
        int frame;
        double until;
        YieldInstruction instruction;

        protected internal override bool KeepWaiting => !done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner;
            root = routine;
            this.method = method;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (endOfFrame) return wait == Wait.EndOfFrame;
            if (wait == Wait.EndOfFrame || EngineLoop.Frame <= frame) return false;
            switch (wait)
            {
                case Wait.Time: return Time.now + 1e-5 >= until;
                case Wait.Realtime: return Time.unscaledNow + 1e-5 >= until;
                case Wait.Instruction: return !instruction.KeepWaiting;
                default: return true;
            }
        }

        // Runs the routine (and the nested ones it yields) up to its next wait.
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineLoop.LogException(e); done = true; break; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                frame = EngineLoop.Frame;
                instruction = null;
                switch (y)
                {
                    case WaitForEndOfFrame _: wait = Wait.EndOfFrame; return;
                    case WaitForSeconds s: wait = Wait.Time; until = Time.now + s.seconds; return;
                    case WaitForSecondsRealtime r: wait = Wait.Realtime; until = Time.unscaledNow + r.seconds; return;
                    case YieldInstruction i: wait = Wait.Instruction; instruction = i; return;
                    case IEnumerator e: stack.Push(e); continue;
                    default: wait = Wait.Frame; return;
                }
            }
            Coroutines.running.Remove(this);
        }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            // A null routine is logged and null returned here, where Unity throws a
            // NullReferenceException.
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.lcDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be lcStarted because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, method);
            running.Add(c);
            c.Advance();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && match(c)) { c.done = true; running.Remove(c); }
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.Ready(endOfFrame)) c.Advance();
        }
    }
}

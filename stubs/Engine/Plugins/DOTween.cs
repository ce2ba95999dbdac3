// Stand-in for DOTween (DG.Tweening): a small tween engine advanced once a frame by EngineLoop.Ticked.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only part of DOTween's Ease enum is here; DOTween also has names such as InQuart, OutQuint,
    /// InElastic, InCirc and InBounce, which this stub lacks.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InExpo, OutExpo,
        InBack, OutBack, OutBounce, InFlash, OutFlash
    }

    /// <summary>
    /// DOTween also has PathType.CubicBezier, which this stub lacks.
    /// </summary>
    public enum PathType { Linear, CatmullRom }
    /// <summary>
    /// DOTween's PathMode also has Ignore and Sidescroller2D; this stub has neither, and its path
    /// tweens ignore the mode given.
    /// </summary>
    public enum PathMode { Full3D = 1, TopDown2D = 2 }
    /// <summary>
    /// Only Fast exists here; DOTween also offers FastBeyond360, WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal bool autoKill = true, active = true, playing = true, started, startupDone, completed, sequenced;
        internal float elapsed;
        internal int loopIndex;
        internal TweenCallback onStart, onComplete;

        internal Tween() { TweenManager.Add(this); }

        // Moves the tween to time e (from its start, all loops) and applies its value.
        internal void Goto(float e)
        {
            elapsed = e;
            if (!startupDone) { startupDone = true; Startup(); }
            if (!started) { started = true; TweenManager.Call(onStart); }
            bool end = loops >= 0 && (duration <= 0 || e >= duration * loops);
            int loop = end ? Math.Max(loops - 1, 0) : (duration <= 0 ? 0 : (int)(e / duration));
            while (loopIndex < loop) { ApplyLoop(duration, loopIndex); loopIndex++; Rewind(); }
            ApplyLoop(end ? duration : e - loop * duration, loop);
            if (end && !completed) { completed = true; TweenManager.Call(onComplete); if (autoKill && !sequenced) DoKill(); }
        }

        void ApplyLoop(float p, int loop)
        {
            float f = duration <= 0 ? 1f : p / duration;
            Apply(EaseCurve.Evaluate(ease, f), duration * EaseCurve.Evaluate(ease, f));
        }

        internal virtual void Startup() { }
        internal virtual void Rewind() { }
        internal abstract void Apply(float easedFraction, float easedTime);

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            OnKilled();
        }

        internal virtual void OnKilled() { }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
        readonly List<Item> items = new List<Item>();

        internal Sequence() { ease = Ease.Linear; }

        /// <summary>
        /// This stub accepts items at any time, even after the sequence has begun playing, where
        /// DOTween locks a sequence once it starts and refuses further additions.
        /// </summary>
        Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                t.sequenced = true;
                TweenManager.Remove(t);
                if (t.loops < 0) t.loops = 1;
                duration = Math.Max(duration, at + t.duration * t.loops);
            }
            else duration = Math.Max(duration, at);
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, new Item { at = at, tween = t, callback = cb });
            return this;
        }

        public Sequence Append(Tween t) { return Add(duration, t, null); }
        public Sequence Insert(float atPosition, Tween t) { return Add(atPosition, t, null); }
        public Sequence AppendCallback(TweenCallback callback) { return Add(duration, null, callback); }
        public Sequence InsertCallback(float atPosition, TweenCallback callback) { return Add(atPosition, null, callback); }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        internal override void Apply(float easedFraction, float easedTime)
        {
            float now = Math.Min(Math.Max(easedTime, 0f), duration);
            foreach (Item it in items)
            {
                if (it.done || now < it.at || !active) continue;
                if (it.tween == null) { it.done = true; TweenManager.Call(it.callback); continue; }
                if (!it.tween.active) { it.done = true; continue; }
                it.tween.Goto(now - it.at);
                it.done = it.tween.completed;
            }
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Item it = items[i];
                it.done = false;
                if (it.tween != null && it.tween.startupDone && it.tween.active)
                {
                    it.tween.completed = false;
                    it.tween.loopIndex = 0;
                    it.tween.Rewind();
                    it.tween.Apply(0f, 0f);
                }
            }
        }

        internal override void OnKilled()
        {
            foreach (Item it in items)
                if (it.tween != null) it.tween.DoKill();
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        public static TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions>(null, getter, setter, (s, f) => s + (endValue - s) * f, duration);
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager() { EngineLoop.Ticked += Tick; }

        internal static void Add(Tween t) { tweens.Add(t); }
        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween callback error: " + e); }
        }

        static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.completed) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.DoKill(); continue; }
                t.Goto(t.elapsed + dt);
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !ReferenceEquals(t.target, target)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>
        /// There is no LoopType parameter, so every loop restarts from the start value read at
        /// startup, where DOTween also offers Yoyo and Incremental loops.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenced) return;
            if (complete && !t.completed)
            {
                if (!t.startupDone) { t.startupDone = true; t.Startup(); }
                t.Goto(t.loops < 0 ? (t.loopIndex + 1) * t.duration : t.duration * t.loops);
            }
            t.DoKill();
            TweenManager.Remove(t);
        }

        public static T Play<T>(this T t) where T : Tween { if (t.active) t.playing = true; return t; }

        public static YieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t); }

        sealed class TweenWait : YieldInstruction
        {
            readonly Tween t;
            public TweenWait(Tween t) { this.t = t; }
            protected internal override bool KeepWaiting => t.active && !t.completed;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly Func<T1, float, T1> at;
        T1 startValue;

        internal TweenerCore(object target, DOGetter<T1> getter, DOSetter<T1> setter, Func<T1, float, T1> at, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.at = at;
            this.duration = duration;
        }

        internal override void Startup() { startValue = getter(); }

        internal override void Apply(float easedFraction, float easedTime)
        {
            if (target is UnityEngine.Object o && o == null) return;
            setter(at(startValue, easedFraction));
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    internal static class EaseCurve
    {
        const float C1 = 1.70158f, C3 = C1 + 1f;

        internal static float Evaluate(Ease e, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InExpo: return (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return C3 * t * t * t - C1 * t * t;
                case Ease.OutBack: return 1f + C3 * (t - 1f) * (t - 1f) * (t - 1f) + C1 * (t - 1f) * (t - 1f);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InFlash: return Flash(t, true);
                case Ease.OutFlash: return Flash(t, false);
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        // A quick back-and-forth flicker (two flashes) riding on a quadratic curve.
        static float Flash(float t, bool accelerate)
        {
            float baseCurve = accelerate ? t * t : 1f - (1f - t) * (1f - t);
            return baseCurve + 0.1f * (float)Math.Sin(t * Math.PI * 4) * (1f - t);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct NoOptions { }
}

namespace DG.Tweening.Plugins { internal static class EmptyNamespaceMarker { } }

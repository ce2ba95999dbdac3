// Stand-in for DOTween's shortcut extension methods (ShortcutExtensions and its UI module).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Make<T>(object target, DOGetter<T> g, DOSetter<T> s, Func<T, float, T> at, float duration)
        {
            return new TweenerCore<T, T, NoOptions>(target, g, s, at, duration);
        }

        static float L(float a, float b, float f) { return a + (b - a) * f; }
        static Vector3 L(Vector3 a, Vector3 b, float f) { return new Vector3(L(a.x, b.x, f), L(a.y, b.y, f), L(a.z, b.z, f)); }
        static Vector2 L(Vector2 a, Vector2 b, float f) { return new Vector2(L(a.x, b.x, f), L(a.y, b.y, f)); }

        /// <summary>
        /// The snapping argument is ignored in this stub and in every shortcut below that takes it;
        /// in DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.position, v => target.position = v, (s, f) => L(s, endValue, f), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, (s, f) => L(s, endValue, f), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, (s, f) => new Vector3(s.x, L(s.y, endValue, f), s.z), duration);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, (s, f) => new Vector3(s.x, s.y, L(s.z, endValue, f)), duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, (s, f) => L(s, endValue, f), duration);
        }

        // Fast mode: each axis turns the short way round to the end angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.eulerAngles, v => target.eulerAngles = v,
                (s, f) => new Vector3(s.x + Delta(s.x, endValue.x) * f, s.y + Delta(s.y, endValue.y) * f, s.z + Delta(s.z, endValue.z) * f), duration);
        }

        static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Make(target, () => target.rotation, v => target.rotation = v, (s, f) => Slerp(s, endValue, f), duration);
        }

        static Quaternion Slerp(Quaternion a, Quaternion b, float f)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float sign = 1f;
            if (dot < 0) { dot = -dot; sign = -1f; }
            double wa = 1 - f, wb = f;
            if (dot < 0.9995)
            {
                double th = Math.Acos(dot), sn = Math.Sin(th);
                wa = Math.Sin((1 - f) * th) / sn;
                wb = Math.Sin(f * th) / sn;
            }
            wb *= sign;
            double x = wa * a.x + wb * b.x, y = wa * a.y + wb * b.y, z = wa * a.z + wb * b.z, w = wa * a.w + wb * b.w;
            double n = Math.Sqrt(x * x + y * y + z * z + w * w);
            return new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
        }

        /// <summary>
        /// In this stub pathMode, resolution and gizmoColor are ignored. Catmull-Rom timing is
        /// split by the straight distances between points rather than by the curve length DOTween
        /// samples at the given resolution.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Make(target, () => target.position, v => target.position = v, PathAt(path, pathType), duration);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, PathAt(path, pathType), duration);
        }

        // The path runs from the start value through every waypoint; time is shared by segment length.
        static Func<Vector3, float, Vector3> PathAt(Vector3[] waypoints, PathType type)
        {
            return (start, f) =>
            {
                var pts = new List<Vector3> { start };
                pts.AddRange(waypoints);
                int n = pts.Count - 1;
                if (n == 0) return start;
                var len = new float[n];
                float total = 0f;
                for (int i = 0; i < n; i++) { Vector3 d = pts[i + 1] - pts[i]; len[i] = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); total += len[i]; }
                float want = Math.Min(Math.Max(f, 0f), 1f) * total;
                int k = 0;
                while (k < n - 1 && want > len[k]) { want -= len[k]; k++; }
                float u = len[k] > 0 ? Math.Min(want / len[k], 1f) : 1f;
                if (f >= 1f) { k = n - 1; u = 1f; }
                if (type == PathType.Linear) return L(pts[k], pts[k + 1], u);
                Vector3 p0 = pts[Math.Max(k - 1, 0)], p1 = pts[k], p2 = pts[k + 1], p3 = pts[Math.Min(k + 2, n)];
                float u2 = u * u, u3 = u2 * u;
                return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * u2 + (p1 * 3f - p0 - p2 * 3f + p3) * u3) * 0.5f;
            };
        }

        // Shakes fade out and end where they started.
        static float Shake(float f, int vibrato, int axis)
        {
            return (1f - f) * (float)Math.Sin(f * Math.Max(vibrato, 1) * (1f + 0.3f * axis) * Math.PI * 2);
        }

        /// <summary>
        /// In this stub randomness and fadeOut are ignored, so the shake is a fixed sine per axis
        /// that always fades back to the start; DOTween picks random directions within the
        /// randomness angle and keeps full strength when fadeOut is false.
        /// </summary>
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                (s, f) => new Vector2(s.x + strength.x * Shake(f, vibrato, 0), s.y + strength.y * Shake(f, vibrato, 1)), duration);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v,
                (s, f) => new Vector3(s.x + strength.x * Shake(f, vibrato, 0), s.y + strength.y * Shake(f, vibrato, 1), s.z + strength.z * Shake(f, vibrato, 2)), duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, (s, f) => L(s, endValue, f), duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, (s, f) => new Vector2(L(s.x, endValue, f), s.y), duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, (s, f) => new Vector2(s.x, L(s.y, endValue, f)), duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.sizeDelta, v => target.sizeDelta = v, (s, f) => L(s, endValue, f), duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, () => target.alpha, v => target.alpha = v, (s, f) => L(s, endValue, f), duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, (s, f) => L(s, endValue, f), duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, v => target.color = v,
                (s, f) => new Color(L(s.r, endValue.r, f), L(s.g, endValue.g, f), L(s.b, endValue.b, f), L(s.a, endValue.a, f)), duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Make(target, () => target.fillAmount, v => target.fillAmount = v, (s, f) => L(s, Math.Min(Math.Max(endValue, 0f), 1f), f), duration);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return Make(target, () => target.fieldOfView, v => target.fieldOfView = v, (s, f) => L(s, endValue, f), duration);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, (s, f) => L(s, endValue, f), duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillTarget(target, complete);
        }
    }
}

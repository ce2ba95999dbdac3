// Stands in for UnityEngine.Collider, BoxCollider and SphereCollider (shapes for Physics.Raycast).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();

        protected Collider() { all.Add(this); }

        public bool enabled { get; set; } = true;

        // Distance along the unit ray to where it enters this shape, or -1 (a ray starting inside misses, as in Unity).
        internal abstract float Enter(Vector3 origin, Vector3 dir);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override float Enter(Vector3 origin, Vector3 dir)
        {
            Transform t = transform;
            Vector3 s = Geometry.LossyScale(t), p = t.position;
            Vector3 o = Geometry.InverseRotate(t.rotation, new Vector3(origin.x - p.x, origin.y - p.y, origin.z - p.z));
            Vector3 d = Geometry.InverseRotate(t.rotation, dir);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float sc = Math.Abs(At(s, i));
                if (sc == 0f) return -1f;
                float lo = At(center, i) - Math.Abs(At(size, i)) * 0.5f, hi = At(center, i) + Math.Abs(At(size, i)) * 0.5f;
                float oi = At(o, i) / At(s, i), di = At(d, i) / At(s, i);
                if (di == 0f)
                {
                    if (oi < lo || oi > hi) return -1f;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near >= 0f && near <= far ? near : -1f;
        }

        static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override float Enter(Vector3 origin, Vector3 dir)
        {
            Transform t = transform;
            Vector3 s = Geometry.LossyScale(t), p = t.position;
            Vector3 c = Geometry.Rotate(t.rotation, new Vector3(center.x * s.x, center.y * s.y, center.z * s.z));
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            float ox = origin.x - p.x - c.x, oy = origin.y - p.y - c.y, oz = origin.z - p.z - c.z;
            float b = ox * dir.x + oy * dir.y + oz * dir.z, k = ox * ox + oy * oy + oz * oz - r * r;
            if (k <= 0f) return -1f;
            float disc = b * b - k;
            if (disc < 0f) return -1f;
            float near = -b - MathF.Sqrt(disc);
            return near >= 0f ? near : -1f;
        }
    }
}

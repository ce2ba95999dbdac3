// Stands in for UnityEngine.Physics ray casts, RaycastHit and LayerMask (fixed layer table).
using System;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        // Nearest enabled collider on an active object whose layer is in layerMask, within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float len = MathF.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
            if (len == 0f) return false;
            Vector3 dir = new Vector3(direction.x / len, direction.y / len, direction.z / len);
            Collider.all.RemoveAll(c => c == null);
            Collider best = null;
            float bestDistance = maxDistance;
            foreach (var c in Collider.all)
            {
                if (!c.enabled || c.gameObject == null || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d = c.Enter(origin, dir);
                if (d >= 0f && d <= bestDistance)
                {
                    best = c;
                    bestDistance = d;
                }
            }
            if (best == null) return false;
            hitInfo = new RaycastHit
            {
                point = new Vector3(origin.x + dir.x * bestDistance, origin.y + dir.y * bestDistance, origin.z + dir.z * bestDistance),
                distance = bestDistance,
                collider = best
            };
            return true;
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// The layer names are fixed here, whereas Unity reads them from the project's settings; an
        /// unknown name gives -1 in both.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Target" };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }
}

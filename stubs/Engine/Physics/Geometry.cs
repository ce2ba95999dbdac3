// Stand-in helper: rotation and scale math shared by the camera and collider stand-ins.
namespace UnityEngine
{
    internal static class Geometry
    {
        public static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
        }

        public static Vector3 InverseRotate(Quaternion q, Vector3 v) => Rotate(new Quaternion(-q.x, -q.y, -q.z, q.w), v);

        // Product of the local scales up the parent chain.
        public static Vector3 LossyScale(Transform t)
        {
            Vector3 s = new Vector3(1f, 1f, 1f);
            for (; t != null; t = t.parent) s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
            return s;
        }
    }
}

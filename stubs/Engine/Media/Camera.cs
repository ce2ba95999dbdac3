// Stands in for UnityEngine.Camera (perspective projection from its transform, fieldOfView and the screen size).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        public Camera() { all.Add(this); }

        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c == null);
                Camera first = null;
                foreach (var c in all)
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    first ??= c;
                }
                return first;
            }
        }

        // x, y in pixels from the bottom left; z the depth along the camera's forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Geometry.InverseRotate(transform.rotation, new Vector3(position.x - transform.position.x, position.y - transform.position.y, position.z - transform.position.z));
            float w = targetTexture != null ? targetTexture.width : Screen.width;
            float h = targetTexture != null ? targetTexture.height : Screen.height;
            float f = 1f / System.MathF.Tan(fieldOfView * System.MathF.PI / 360f);
            return new Vector3((v.x * f * h / w / v.z + 1f) * 0.5f * w, (v.y * f / v.z + 1f) * 0.5f * h, v.z);
        }
    }
}

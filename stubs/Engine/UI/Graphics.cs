// Stands in for UnityEngine.UI graphics (Graphic, Text, Image, RawImage), mesh effects, VertexHelper and UIVertex.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;

        public static UIVertex simpleVert = new UIVertex { normal = new Vector3(0f, 0f, -1f), color = new Color32(255, 255, 255, 255) };
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount => verts.Count;

        public void Clear() { verts.Clear(); indices.Clear(); }

        internal void AddVert(UIVertex v) => verts.Add(v);
        internal void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices) stream.Add(verts[i]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> stream)
        {
            foreach (UIVertex v in stream) { indices.Add(verts.Count); verts.Add(v); }
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;

        // With none set, Unity hands out one shared default UI material.
        public virtual Material material
        {
            get => m_Material != null ? m_Material : s_DefaultMaterial ??= new Material(Shader.Find("UI/Default"));
            set { m_Material = value; }
        }

        public virtual void SetNativeSize() { }

        // Rebuilds the mesh now and lets the mesh effects on this object modify it.
        public virtual void SetVerticesDirty()
        {
            BaseMeshEffect[] effects = GetComponents<BaseMeshEffect>();
            // In Unity this only queues a rebuild for the next canvas update. Here no mesh is
            // built at all when there is no mesh effect or the graphic is inactive, and a built
            // mesh is dropped once the effects have run.
            if (effects.Length == 0 || !IsActive()) return;
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (BaseMeshEffect e in effects) e.ModifyMesh(vh);
        }

        // One quad over the rect: top-left, top-right, bottom-right, bottom-left; triangles 0-1-2, 2-3-0.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform != null ? rectTransform.rect : Rect.zero;
            UIVertex v = UIVertex.simpleVert;
            v.color = color;
            float[] xs = { r.xMin, r.xMax, r.xMax, r.xMin }, ys = { r.yMax, r.yMax, r.yMin, r.yMin };
            for (int i = 0; i < 4; i++)
            {
                v.position = new Vector3(xs[i], ys[i], 0f);
                v.uv0 = new Vector2(i == 1 || i == 2 ? 1f : 0f, i < 2 ? 1f : 0f);
                vh.AddVert(v);
            }
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        protected override void OnEnable() { base.OnEnable(); SetVerticesDirty(); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); }
        }

        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); } }

        // No font here: each character is taken as half the font size wide, each line as 1.15 times it high.
        float LineWidth(string line) => line.Length * m_FontSize * 0.5f;

        public virtual float preferredWidth
        {
            get { float w = 0f; foreach (string l in m_Text.Split('\n')) w = Math.Max(w, LineWidth(l)); return w; }
        }

        // Lines wrap at the rect's width.
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string l in m_Text.Split('\n'))
                    lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(LineWidth(l) / width)) : 1;
                return lines * m_FontSize * 1.15f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetVerticesDirty(); } }

        public float fillAmount
        {
            get => m_FillAmount;
            set { value = Mathf.Clamp01(value); if (m_FillAmount == value) return; m_FillAmount = value; SetVerticesDirty(); }
        }

        public override void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            // The sprite's pixel size is used as is; Unity first divides it by the image's
            // pixelsPerUnit.
            rectTransform.sizeDelta = m_Sprite.rect.size;
            SetVerticesDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); } }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        Graphic m_Graphic;

        protected Graphic graphic
        {
            get { if (m_Graphic == null) { Graphic[] g = GetComponents<Graphic>(); m_Graphic = g.Length > 0 ? g[0] : null; } return m_Graphic; }
        }

        protected override void OnEnable() { base.OnEnable(); if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); base.OnDisable(); }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}

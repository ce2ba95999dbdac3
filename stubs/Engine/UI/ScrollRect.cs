// Stands in for UnityEngine.UI.ScrollRect: normalized scroll position moving the content, drags and velocity (no inertia).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;

        Vector2 m_Normalized = new Vector2(0f, 1f);
        Vector2 m_Velocity;
        bool m_Dragging;
        Vector2 m_PointerStart, m_NormalizedStart;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        // 0..1 across the part of the content wider/taller than the view; y = 1 is the top.
        public Vector2 normalizedPosition
        {
            get => m_Normalized;
            set
            {
                m_Normalized = value;
                Vector2 hidden = Hidden();
                if (m_Content == null) return;
                Vector2 p = m_Content.anchoredPosition;
                if (hidden.x > 0f) p.x = -value.x * hidden.x;
                if (hidden.y > 0f) p.y = (1f - value.y) * hidden.y;
                m_Content.anchoredPosition = p;
            }
        }

        public float horizontalNormalizedPosition { get => m_Normalized.x; set => normalizedPosition = new Vector2(value, m_Normalized.y); }
        public float verticalNormalizedPosition { get => m_Normalized.y; set => normalizedPosition = new Vector2(m_Normalized.x, value); }

        Vector2 Hidden()
        {
            var view = transform as RectTransform;
            if (m_Content == null || view == null) return Vector2.zero;
            return new Vector2(m_Content.rect.width - view.rect.width, m_Content.rect.height - view.rect.height);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive()) return;
            m_Dragging = true;
            m_Velocity = Vector2.zero;
            m_PointerStart = eventData.position;
            m_NormalizedStart = m_Normalized;
        }

        // The content follows the pointer; velocity is the pointer's last move per second.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive()) return;
            Vector2 hidden = Hidden(), moved = eventData.position - m_PointerStart, n = m_NormalizedStart;
            // Screen pixels are used directly, while Unity first converts the pointer into the
            // view's local space. With 400 hidden, dragging up 100 lowers y by 0.25, which lifts
            // the content 100.
            if (hidden.x > 0f) n.x -= moved.x / hidden.x;
            if (hidden.y > 0f) n.y -= moved.y / hidden.y;
            if (Time.unscaledDeltaTime > 0f) m_Velocity = eventData.delta / Time.unscaledDeltaTime;
            normalizedPosition = n;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }
    }
}

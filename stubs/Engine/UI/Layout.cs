// Stands in for UnityEngine.UI layout components: layout groups, ContentSizeFitter, CanvasScaler.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    // Fits the height to the preferred height of the Text on the same object.
    public class ContentSizeFitter : UIBehaviour
    {
        public virtual void SetLayoutVertical()
        {
            var rt = transform as RectTransform;
            Text[] t = GetComponents<Text>();
            if (rt != null && t.Length > 0) rt.sizeDelta = new Vector2(rt.sizeDelta.x, t[0].preferredHeight);
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] float m_MatchWidthOrHeight;

        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
    }
}

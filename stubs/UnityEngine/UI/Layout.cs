// Stand-in for Unity's UGUI scroll and layout components (ScrollRect, LayoutElement, LayoutGroup, GridLayoutGroup).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public Vector2 velocity { get; set; }

        // Content anchored at the top of the view: 1 = top shown, 0 = bottom shown.
        public float verticalNormalizedPosition
        {
            // Computed only from content.anchoredPosition.y and the two rect heights. Unity
            // instead derives this value from the content's bounds inside the viewport.
            get
            {
                float hidden = content.rect.height - ViewHeight();
                return hidden <= 0 ? 0 : 1 - content.anchoredPosition.y / hidden;
            }
            set
            {
                float hidden = content.rect.height - ViewHeight();
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * hidden);
                velocity = new Vector2(velocity.x, 0);
            }
        }

        private float ViewHeight() { return (viewport != null ? viewport : (RectTransform)transform).rect.height; }
    }

    public partial class LayoutElement : UIBehaviour
    {
        public virtual float preferredWidth { get; set; } = -1;
        public virtual float preferredHeight { get; set; } = -1;
    }

    public abstract partial class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public partial class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; } = Vector2.zero;
        public int constraintCount { get; set; } = 2;
    }
}

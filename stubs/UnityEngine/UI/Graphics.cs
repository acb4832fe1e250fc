// Stand-in for Unity's UGUI graphics (Graphic, Text, Image, RawImage).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        public Color color { get; set; } = Color.white;

        // No graphic is given its own material, so all share Unity's default UI material.
        public Material material
        {
            get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default"))); }
        }
    }

    public partial class Text : Graphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public partial class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public partial class RawImage : Graphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }
}

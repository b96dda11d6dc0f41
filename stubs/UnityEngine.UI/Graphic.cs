// Stand-in for Unity's UnityEngine.UI Graphic, Text and Image (uGUI), for the console player.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // Unity tints the CanvasRenderer here and leaves `color` as it is; nothing is drawn on the console.
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public void SetNativeSize()
        {
            if (m_Sprite != null)
                rectTransform.sizeDelta = m_Sprite.textureRect.size;
        }
    }
}

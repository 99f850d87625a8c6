// Stand-in for Unity's UnityEngine.UI graphics (Unity can't run here): Graphic, Image, RawImage, Text. Nothing is drawn;
// they keep their state, and EventSystem.RaycastAll hits the enabled, raycastTarget ones by their RectTransform's world rect.
using UnityEngine;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        // The native size is the sprite's pixel size; the blank placeholder sprites have none, so the size stays.
        public void SetNativeSize()
        {
            if (m_Sprite == null || m_Sprite.rect.width <= 0 || m_Sprite.rect.height <= 0)
                return;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] private Font m_Font;
        [SerializeField] private string m_Text = "";

        public Font font { get { return m_Font; } set { m_Font = value; } }

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}

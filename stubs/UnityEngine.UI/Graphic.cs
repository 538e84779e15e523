// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image and Text (Unity UI): the drawn values kept, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = new Color { r = 1f, g = 1f, b = 1f, a = 1f };
        private Material m_Material;
        private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // Null stands for the default UI material.
        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        // RequireComponent makes the object's transform a RectTransform.
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private Sprite m_Sprite;
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        // Kept within 0..1.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        // The native size comes from the sprite's pixels, which placeholder sprites do not have; the size stays.
        public virtual void SetNativeSize()
        {
        }
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }
}

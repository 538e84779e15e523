// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the scroll position and its change event, without layout.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        // 0 is left/bottom, 1 is right/top; starts at the top-left, where a fresh list shows its first items.
        private float m_Horizontal;
        private float m_Vertical = 1f;
        private Vector2 m_Velocity;

        private readonly ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_Horizontal; }
            set { SetPosition(ref m_Horizontal, value); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Vertical; }
            set { SetPosition(ref m_Vertical, value); }
        }

        // A change fires onValueChanged with both positions.
        private void SetPosition(ref float axis, float value)
        {
            if (value == axis)
            {
                return;
            }
            axis = value;
            onValueChanged.Invoke(new Vector2 { x = m_Horizontal, y = m_Vertical });
        }

        // The wheel moves the content by pixels; the stand-in has no content sizes to turn that into a
        // normalized position, so the position stays.
        public virtual void OnScroll(PointerEventData data)
        {
        }
    }
}

// Stand-in for UnityEngine.EventSystems (Unity UI): pointer event data, handler interfaces, EventSystem, EventTrigger.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components; OnEnable/OnDisable are run by the player loop.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// Unlike Unity's BaseEventData, which keeps the event system it is given, this stub drops
        /// the argument.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        // Camera of the canvas the press hit; null for a screen-space overlay canvas.
        public Camera pressEventCamera { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    /// <summary>The scene's event system; the last one enabled is current.</summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        public static EventSystem current
        {
            // This stub gives the last enabled system, while Unity's current is the first one in
            // its list of enabled systems.
            get { return enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSystems.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            base.OnDisable();
        }

        // There is no pointer device here, so the pointer is never over a UI object.
        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }

    /// <summary>
    /// Only three of Unity's trigger types exist here, with Unity's numbers, so this EventTrigger
    /// answers only down, up and exit; Unity's also handles enter, click, drag, scroll and more.
    /// </summary>
    public enum EventTriggerType
    {
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3
    }

    /// <summary>Runs the callbacks of its entries for the pointer events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerDown;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerUp, eventData);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerExit, eventData);
        }
    }
}

// Stand-in for UnityEngine.UI, EventSystems and Events (Unity UI): skeleton.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class PointerEventData { }
    public interface IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData e); }
    public class StandaloneInputModule : UIBehaviour { }
}
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public class UnityEvent { }
}
namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour { }
    public class Image : Graphic { }
    public class Text : Graphic { }
    public class Selectable : EventSystems.UIBehaviour { }
    public class Button : Selectable { }
    public class Toggle : Selectable { }
    public class Slider : Selectable { }
    public class ScrollRect : EventSystems.UIBehaviour { }
}

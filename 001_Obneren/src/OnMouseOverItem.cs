/*
 * Invokes onMouseOverEvent repeatedly while the pointer is held down on this element, once per
 * triggerInterval. Releasing the button or leaving the element stops it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnMouseOverItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public float triggerInterval = 0.1f;
    private bool isHolding = false;
    private float holdTimer = 0f;
    public UnityEngine.Events.UnityEvent onMouseOverEvent;
    void Update()
    {
        if (isHolding)
        {
            holdTimer += Time.deltaTime;
            // The first call comes one interval after the press; at 0.1 s that gives about ten
            // calls per second.
            if (holdTimer >= triggerInterval)
            {
                holdTimer = 0f;
                OnHold();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isHolding = true;
        holdTimer = 0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("OnPointerUp");
        isHolding = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHolding = false;
    }

    void OnHold()
    {
        onMouseOverEvent?.Invoke();
    }
}

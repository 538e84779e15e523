/*
 * Passes pointer and drag events from a wider input area on to the manager's current pizza, doing
 * nothing while there is none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PizzaClickArea : MonoBehaviour, IEndDragHandler, IPointerUpHandler, IPointerDownHandler, IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        if (PizzaGameManager.instance.CurPizza!=null)
        {
            PizzaGameManager.instance.CurPizza.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (PizzaGameManager.instance.CurPizza != null)
        {
            PizzaGameManager.instance.CurPizza.OnEndDrag(eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (PizzaGameManager.instance.CurPizza != null)
        {
            // A press here goes to OnAreaPointerDown, not OnPointerDown, so the pizza also jumps
            // to the pointer's x.
            PizzaGameManager.instance.CurPizza.OnAreaPointerDown(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (PizzaGameManager.instance.CurPizza != null)
        {
            PizzaGameManager.instance.CurPizza.OnPointerUp(eventData);
        }
    }
}

/*
 * Forwards mouse-wheel scroll events from an inner element to the outer ScrollRect, so the wheel
 * scrolls the outer view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InnerScrollViewHandler : MonoBehaviour, IScrollHandler
{   //禁用外层UI,只能用滚动页面功能
    public ScrollRect outerScrollRect;

    public void OnScroll(PointerEventData eventData)
    {
        // 将事件转发给外层 ScrollRect
        outerScrollRect.OnScroll(eventData);
    }
}

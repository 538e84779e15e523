using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI panel: a controller of GameArchitecture that hides itself and is dragged by the pointer.
/// Each drag reports its offset through OnDragCallback; the position is saved under the panel's
/// group when a drag ends and restored at Start.
/// </summary>
public class UIPanel : NormalQController, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] protected EM_UIGroup uiGroup;

    public Action<Vector3> OnDragCallback;

    private Vector2 _lastDragPos;

    public virtual void Start()
    {
        // GetUIPos answers zero for a panel that was never dragged, which keeps its place.
        if (GameManager.Instance != null)
        {
            Vector2 pos = GameManager.Instance.GetUIPos(uiGroup);
            if (pos != Vector2.zero)
            {
                transform.localPosition = pos;
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _lastDragPos = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 offset = eventData.position - _lastDragPos;
        _lastDragPos = eventData.position;
        transform.localPosition += offset;
        OnDragCallback?.Invoke(offset);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GameManager.Instance.SetUIPos(uiGroup, transform.localPosition);
    }
}

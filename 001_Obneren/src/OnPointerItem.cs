/*
 * Passes pointer enter and exit on this element to the callbacks given to Init.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnPointerItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private System.Action _onPointerEnterCallback = null;
    private System.Action _onPointerExitCallback = null;
    public void Init(System.Action onPointerEnterCallback, System.Action onPointerExitCallback)
    {
        _onPointerEnterCallback = onPointerEnterCallback;
        _onPointerExitCallback = onPointerExitCallback;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        _onPointerEnterCallback?.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _onPointerExitCallback?.Invoke();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing application focus also counts as exit, so a hover effect does not stay on when no
        // exit event arrives.
        if (!hasFocus)
        {
            _onPointerExitCallback?.Invoke();
        }
    }
}

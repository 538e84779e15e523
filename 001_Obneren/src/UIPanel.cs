using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPanel : MonoBehaviour, IController
{
    public virtual void Start() { }
    public void OnDrag(PointerEventData eventData) { }
}

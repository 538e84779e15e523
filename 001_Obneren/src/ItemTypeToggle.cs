/*
 * Reports its configured ItemType to the callback set by Init each time its Toggle turns on;
 * turning it off reports nothing, and before Init nothing is called.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemTypeToggle : MonoBehaviour
{
    [SerializeField] private ItemType itemType; // 这个类型的物品

    private UnityAction<ItemType> _callback;

    private void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                _callback?.Invoke(itemType);
            }
        });
    }

    public void Init(UnityAction<ItemType> callback)
    {
        _callback = callback;
    }

    public ItemType GetItemType()
    {
        return itemType;
    }
}

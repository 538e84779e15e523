/*
 * Shows an item's icon and a localized label followed by a percentage; for a count of 40, the
 * label is followed by "40%".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HideItemProgress : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI text;
    public void Init(int itemId, int count)
    {
        Util.SetImage(icon.transform, ConfigLoader.GetConfig<ItemConfig>(itemId).IconPath);
        text.text = $"{LocalizationManager.Instance.Get(9016, text)}{count}%";

    }
}

/*
 * Popup announcing a received item. Init fills in the localized name and the icon from an
 * ItemConfig and plays the level-up sound, and the confirm button plays a click and hides the
 * panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GetItemPanel : UIPanel
{
    [SerializeField] private TextMeshProUGUI itemName;
    [SerializeField] private Image itemImg;
    [SerializeField] private Button confirmBtn;
    private void Awake()
    {
        confirmBtn.onClick.AddListener(()=>{
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            Hide();
        });
    }

    public void Init(ItemConfig config)
    {
        itemName.text = LocalizationManager.Instance.Get(config.Name, itemName);
        Util.SetImage(itemImg.transform, config.IconPath);
        AudioManager.Instance.PlayAudio(AudioType.ItemLevelUp);
    }
}

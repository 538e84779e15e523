/*
 * Draws a dish tile with the icon, star rating and localized name of an ItemInfo. Pressing it
 * calls the given handler with that info and plays the click sound. Its select marker is shown
 * when the dish id is among FishingModel's boosted dish ids, and UpdateSelect can be called again
 * after that list changes.
 */
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FishDish : NormalQController
{
    [SerializeField] private Image icon;
    [SerializeField] private Star star;
    [SerializeField] private Button btn;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private Transform select;
    public Transform choose;
    
    private UnityAction<ItemInfo> _onClick;
    public ItemInfo Info;

    private void Awake()
    {
        btn.onClick.AddListener(() =>
        {
            _onClick?.Invoke(Info);
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        });
        
        choose.SetActive(false);
    }

    public virtual void Init(ItemInfo info, UnityAction<ItemInfo> onClick)
    {
        Info = info;
        _onClick = onClick;

        Util.SetImage(icon.transform, info.ItemConfig.IconPath);
        star.Init(info.Star);
        nameText.text = LocalizationManager.Instance.Get(info.ItemConfig.Name, nameText);

        UpdateSelect();
    }

    /// <summary>
    /// Reads the boosted ids from the model on each call instead of caching them, so a later call
    /// reflects the current list.
    /// </summary>
    public void UpdateSelect()
    {
        var select = this.GetModel<FishingModel>().GetOnBoostDishIds();
        this.select.SetActive(select.Contains(Info.ID));
    }
}

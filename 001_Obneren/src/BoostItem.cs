/*
 * Shows one boost slot in one of three states: locked below a fishing level, an empty add marker
 * when unlocked, or a dish with its icon, name and boost percentage. Init must run first, because
 * it stores the click callback and sets IsUnlock before UpdateInfo redraws the slot. After that,
 * UpdateInfo alone refreshes the dish.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoostItem : NormalQController
{
    [SerializeField] private Image icon;
    [SerializeField] private Transform add;
    [SerializeField] private Button btn;
    [SerializeField] private TextMeshProUGUI lockText;
    [SerializeField] private Transform lockInfo;
    [SerializeField] private TextMeshProUGUI effectText;
    [SerializeField] private TextMeshProUGUI itemName;
    public Transform choose;
    /// <summary>
    /// 是否解锁蘑菇
    /// </summary>
    public bool IsUnlock { get; private set; }
    /// <summary>
    /// 醒酒汤id
    /// </summary>
    public int DishId { get; private set; }
    private UnityEngine.Events.UnityAction<int> _onClick;

    private void Awake()
    {
        // DishId 0 means an empty slot, so a click reaches the callback only when a dish is set.
        btn.onClick.AddListener(() =>
        {
            if (DishId > 0)
            {
                _onClick.Invoke(DishId);

                AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            }
        });

        choose.transform.SetActive(false);
    }

    public void Init(int needLevel, int dishId, UnityEngine.Events.UnityAction<int> onClick)
    {
        _onClick = onClick;
        var fishLevel = this.GetModel<FishingModel>().FishingLevel.Value;
        // With needLevel 5 and fishing level 3, the slot is locked and shows the lock info instead
        // of the add marker.
        IsUnlock = fishLevel >= needLevel;

        add.SetActive(IsUnlock);
        lockInfo.SetActive(!IsUnlock);
        lockText.text = string.Format(LocalizationManager.Instance.Get(7010, lockText, null, needLevel.ToString()), needLevel.ToString());
        UpdateInfo(dishId);
    }

    public void UpdateInfo(int dishId)
    {
        DishId = dishId;
        // The add marker shows on an empty slot that is unlocked.
        add.SetActive(dishId == 0 && IsUnlock);
        // Every filled slot shows the same ratio from FishingModel, not a per-dish value.
        effectText.text = dishId == 0 ? string.Empty : $"+{this.GetModel<FishingModel>().GetBoostBoardRatio()}%";

        ItemConfig config = null;
        if (dishId > 0)
        {
            config = ConfigLoader.GetConfig<ItemConfig>(dishId);
        }

        itemName.text = dishId > 0 ? LocalizationManager.Instance.Get(config.Name, itemName) : string.Empty;
        icon.SetActive(dishId > 0);
        if (dishId > 0)
        {
            Util.SetImage(icon.transform, config.IconPath);
        }

        btn.interactable = dishId > 0;
    }
}

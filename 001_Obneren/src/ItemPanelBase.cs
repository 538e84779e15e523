/*
 * Base for the item panels. Awake builds one tab per non-DLC theme next to an all-items tab, which
 * is theme 0, and each tab change stores the theme in _curThemeId, updates the header and asks the
 * subclass to refill the grid through RefreshItemGrid. Clicking a card opens the detail page in
 * one of three modes, hide progress, unlock or upgrade, chosen from the card's IsHide flag and
 * IsItemUnlocked. The unlock and upgrade buttons act on the card last opened, stored in _item,
 * call ItemModel, and on success redraw the detail page and the grid. Subclasses can change how
 * unlock state, stars, max level and upgrades are found through the virtual hooks.
 */
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class ItemPanelBase : UIPanel
{
    [SerializeField] protected Button closeBtn;

    /// <summary>
    /// The all-items tab. It gets the shared tab listener in Awake only if it is an active child of
    /// toggleParent.
    /// </summary>
    [SerializeField] protected Toggle toggle;
    [SerializeField] protected Toggle toggleTemplate;
    [SerializeField] protected GameObject toggleParent;
    [SerializeField] protected GameObject itemGrid; // 物品栏的容器
    [SerializeField] protected GameObject itemTemplate;
    [SerializeField] protected TextMeshProUGUI themeName;
    [SerializeField] protected Image themeNameBg;

    [Header("未解锁物品信息")] [SerializeField] protected GameObject itemInfo; // 详情页的容器

    [SerializeField] protected TextMeshProUGUI needScore; // 解锁所需积分
    [SerializeField] protected TextMeshProUGUI unlockCost; // 解锁所需金额
    [SerializeField] protected Button unlockBtn; // 解锁按钮
    [SerializeField] protected GameObject unlockInfo; // 详情页解锁内容的容器
    [SerializeField] private Image icon; // 详情页图标
    [SerializeField] protected TextMeshProUGUI effectTxt; // 解锁页效能文本
    [SerializeField] protected TextMeshProUGUI effectTxt1; // 解锁页效能文本

    [Header("已解锁物品升星信息")] [SerializeField] protected GameObject upgradeInfo; // 详情页已解锁内容的容器
    [SerializeField] protected Button upgradeBtn; // 升星按钮
    [SerializeField] protected TextMeshProUGUI upgradeCost; // 升星所需金额
    [SerializeField] protected Item upgradeItem; // 升星详情页物品图标
    [SerializeField] protected System.Collections.Generic.List<TextMeshProUGUI> levelDescribes; // 物品各星级效能文本
    [SerializeField] protected System.Collections.Generic.List<TextMeshProUGUI> levelNames; // 各星级名称
    [SerializeField] protected TextMeshProUGUI makeTime; // 制作时间文本
    [SerializeField] protected TextMeshProUGUI price; // 售价文本

    [Header("未解锁隐藏物品信息")]
    // 隐藏物品相关
    [SerializeField]
    protected GameObject hideInfo; // 详情页隐藏物品内容的容器

    [SerializeField] protected GameObject hideItemGrid; // 隐藏物品的容器
    [SerializeField] protected HideItemProgress hideItemTemplate; // 隐藏物品详情页进度模板

    protected Item _item; // 详情页数据
    /// <summary>
    /// 0 means all items; any other value is a theme config ID. It is used both as the ThemeConfigs
    /// key and as the suffix of the header image path.
    /// </summary>
    protected int _curThemeId;

    /// <summary>
    /// Passed only to TryUnlockItem; the upgrade path through TryUpgradeItem does not receive it.
    /// </summary>
    [SerializeField] protected bool test; // 测试模式 解锁/升星 不消耗任何积分资源

    /// <summary>
    /// Passed to GetUpgradeCostSpecial. This base never assigns it, so it stays 0 unless a subclass
    /// sets it.
    /// </summary>
    protected int _index; // 物品在页面上的位置索引

    /// <summary>
    /// Called on each tab change, on every OnEnable, and after a successful unlock or upgrade, so
    /// it must rebuild from _curThemeId each time.
    /// </summary>
    protected abstract void RefreshItemGrid();

    protected virtual void Awake()
    {
        closeBtn.onClick.AddListener(Hide);

        // Both detail pages start hidden until a card is clicked.
        itemInfo.SetActive(false);
        hideInfo.SetActive(false);

        unlockBtn.onClick.AddListener(OnClickUnlock);
        upgradeBtn.onClick.AddListener(OnClickUpgrade);

        // 创建主题页签
        var themeConfigs = this.GetModel<ThemeModel>().GetThemeConfigs();
        for (int i = 0; i < themeConfigs.Count; i++)
        {
            // DLC themes get no tab. Each clone is named by its config's position i, which is how
            // its theme is found again below.
            if (themeConfigs[i].IsDlc) continue;
            var cloneToggle = Util.Clone(toggleTemplate.transform, toggleParent.transform, i);
            // Each tab has an off label under bg and an on label under checkBg. Both get the theme
            // name, and only the off label starts visible.
            var bgLabel = cloneToggle.Find("bg/Label").GetComponent<TextMeshProUGUI>();
            bgLabel.text = LocalizationManager.Instance.Get(themeConfigs[i].Name, bgLabel);
            var checkLabel = cloneToggle.Find("checkBg/Label").GetComponent<TextMeshProUGUI>();
            checkLabel.text = LocalizationManager.Instance.Get(themeConfigs[i].Name, checkLabel);
            checkLabel.SetActive(false);
        }

        // The all-items tab (the toggle field) is theme 0; any other tab is its config's theme.
        int TabThemeId(Transform tab) => tab == toggle.transform ? 0 : themeConfigs[int.Parse(tab.name)].ID;

        // False during Awake's forced first selection, so that selection plays no click sound. It
        // turns true once Awake ends, and the listeners read it when they run.
        bool isInit = false;
        foreach (Transform child in toggleParent.transform)
        {
            if (!child.gameObject.activeSelf) continue;
            child.GetComponent<Toggle>().onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    // The toggle field is turned on below for the all-items page, theme 0.
                    int id = TabThemeId(child);
                    // Moving to another theme closes the detail page, because the opened card
                    // belongs to the previous grid. Reselecting the same tab keeps it open.
                    if (id != _curThemeId)
                    {
                        itemInfo.SetActive(false);
                    }

                    _curThemeId = id;
                    if (_curThemeId > 0)
                    {
                        // ThemeConfigs is looked up by theme ID here, while the list from
                        // GetThemeConfigs above is walked by position.
                        var cur = this.GetModel<ThemeModel>().ThemeConfigs[_curThemeId];
                        themeName.text = LocalizationManager.Instance.Get(cur.Name, themeName);
                    }
                    else
                    {
                        themeName.text = LocalizationManager.Instance.Get(9006, themeName);
                    }
                    // The path ends with _curThemeId, so every theme, including 0, needs a
                    // matching header image.
                    Util.SetImage(themeNameBg.transform, $"Icon/场景/场景名抬头/场景名抬头{_curThemeId}");
                    RefreshItemGrid();
                    if (isInit)
                    {
                        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
                    }
                }

                // Runs for both on and off, so the tab being left swaps back to its off label.
                child.Find("bg/Label").SetActive(!isOn);
                child.Find("checkBg/Label").SetActive(isOn);
            });
            // The lock overlay only shows a tip while its theme is still locked; the click sound
            // plays either way.
            var lockBtn = child.Find("Lock");
            if (lockBtn != null)
            {
                lockBtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    var id = TabThemeId(child);
                    if (!this.GetModel<ThemeModel>().IsThemeUnlocked(id))
                    {
                        TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(9019));
                    }
                    AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
                });
            }

            // Theme tabs load art named by theme ID; the all-items tab, with id 0, keeps its
            // prefab art.
            int index = TabThemeId(child);
            if (index > 0)
            {
                Util.SetImage(child.Find("bg"), $"Icon/场景/场景名抬头/场景页签{index}");
                Util.SetImage(child.Find("checkBg"), $"Icon/场景/场景名抬头/场景页签{index}");
            }
        }

        // Invoking the event directly makes the listener run even if the toggle was already on,
        // since setting isOn to its current value raises no event. This fills the grid for theme 0
        // before the panel is first shown.
        toggle.isOn = true;
        toggle.onValueChanged.Invoke(true);
        StartCoroutine(DelaySetToggle());

        isInit = true;
    }

    /// <summary>
    /// Waits one frame, then shows the all-items tab's on label.
    /// </summary>
    private System.Collections.IEnumerator DelaySetToggle()
    {
        yield return null;
        toggle.transform.Find("checkBg/Label").SetActive(true);
    }

    /// <summary>
    /// Runs on every show, so the grid and tab lock states reflect unlocks made while the panel was
    /// hidden.
    /// </summary>
    protected virtual void OnEnable()
    {
        RefreshItemGrid();
        UpdateThemeToggles();
    }

    /// <summary>
    /// Finds each tab by the position name given in Awake, so the config list order must be the
    /// same as when the tabs were built. A locked theme hides both labels and shows its Lock
    /// overlay; an unlocked one hides the lock and shows its off label.
    /// </summary>
    private void UpdateThemeToggles()
    {
        var configs = this.GetModel<ThemeModel>().GetThemeConfigs();
        for (int i = 0; i < configs.Count; i++)
        {
            if (configs[i].IsDlc) continue;
            bool isUnlock = this.GetModel<ThemeModel>().IsThemeUnlocked(configs[i].ID);
            var trans = toggleParent.transform.Find(i.ToString());
            if (!isUnlock)
            {
                trans.Find("checkBg/Label").SetActive(false);
            }

            trans.Find("Lock").SetActive(!isUnlock);
            trans.Find("bg/Label").SetActive(isUnlock);
        }
    }

    /// <summary>
    /// The hidden state wins over the unlock state, so a hidden item shows only the hide page even
    /// if it is unlocked. UpdateNormalInfo runs in all three modes.
    /// </summary>
    protected virtual void OnClickItem(Item item)
    {
        _item = item;
        itemInfo.SetActive(true);

        bool isUnlock = IsItemUnlocked(item);
        unlockInfo.SetActive(!isUnlock && !item.IsHide);
        upgradeInfo.SetActive(isUnlock && !item.IsHide);
        hideInfo.SetActive(item.IsHide);

        if (item.IsHide)
        {
            UpdateHideInfo(item);
        }
        else if (!isUnlock)
        {
            UpdateUnlockInfo(item);
        }
        else
        {
            UpgradeInfo(item);
        }

        UpdateNormalInfo(item);
    }

    protected virtual void OnClickUse(Item item)
    {
        this.GetModel<ItemModel>().SetItemUsing(item.Info);
    }

    /// <summary>
    /// Hides every progress row, then reuses the rows named by index and clones the template for
    /// missing ones. Rows from earlier items are kept, and only as many as this item needs are
    /// shown. HideItemInfo is split by Util.splitStrs[1], and each entry is parsed to an int list
    /// whose first two values go to HideItemProgress.Init, so an entry with fewer than two numbers
    /// throws.
    /// </summary>
    protected virtual void UpdateHideInfo(Item item)
    {
        foreach (Transform child in hideItemGrid.transform)
        {
            child.SetActive(false);
        }

        // An empty config logs an error and leaves every row hidden.
        if (string.IsNullOrEmpty(item.Info.ItemConfig.HideItemInfo))
        {
            Debug.LogError("物品表 隐藏家具解锁配置为空，物品id：" + item.Info.ItemConfig.ID);
            return;
        }

        var hideInfos = Util.ParseStringToStringList(item.Info.ItemConfig.HideItemInfo, Util.splitStrs[1]);
        for (int i = 0; i < hideInfos.Count; i++)
        {
            var needItem = hideItemGrid.transform.Find(i.ToString());
            if (needItem == null)
            {
                needItem = Util.Clone(hideItemTemplate.transform, hideItemGrid.transform, i, false);
            }

            var data = Util.ParseStringToIntList(hideInfos[i]);
            needItem.GetComponent<HideItemProgress>().Init(data[0], data[1]);
            needItem.SetActive(true);
        }
    }

    protected virtual bool IsItemUnlocked(Item item)
    {
        return item.Info.IsUnlocked;
    }

    /// <summary>
    /// Each line is the localized label followed by the raw number, for example the label and then
    /// 30 when MakeTime is 30.
    /// </summary>
    protected virtual void UpdateNormalInfo(Item item)
    {
        makeTime.text = $"{LocalizationManager.Instance.Get(202, makeTime, item.Info.MakeTime.ToString())}{item.Info.MakeTime}";
        price.text = $"{LocalizationManager.Instance.Get(203, price, item.Info.Price.ToString())}{item.Info.Price}";
    }

    /// <summary>
    /// The icon and effect texts are optional and skipped when unassigned. The effect text comes
    /// from Item.SetEffectTxt, so it shows flat ItemInfo values even for table, seat and operation
    /// items.
    /// </summary>
    protected virtual void UpdateUnlockInfo(Item item)
    {
        needScore.text = item.Info.ItemConfig.UnlockScore.ToString();
        unlockCost.text = item.Info.ItemConfig.UnlockMoney.ToString();
        unlockBtn.SetActive(!IsItemUnlocked(item)); // 是否解锁购买按钮
        if (icon != null)
        {
            Util.SetImage(icon.transform, item.Info.ItemConfig.IconPath);
        }

        if (effectTxt != null)
        {
            item.SetEffectTxt(effectTxt, effectTxt1);
        }
    }

    /// <summary>
    /// On success the detail page turns to upgrade mode before the grid refreshes, and newly
    /// unlocked seats and operations are also rebuilt in the scene through GameManager. On failure
    /// the failTip from the model is shown.
    /// </summary>
    protected virtual void OnClickUnlock()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        if (this.GetModel<ItemModel>().TryUnlockItem(_item.Info, out var failTip, test))
        {
            UnlockItemSuccess(_item.Info);
            RefreshItemGrid();
            if (_item.Info.ItemType == ItemType.Seat)
            {
                GameManager.Instance.SetChairs();
            }
            else if (_item.Info.ItemType == ItemType.Operation)
            {
                GameManager.Instance.SetOperations();
            }
        }
        else
        {
            GameManager.Instance.ShowFailTip(failTip);
        }
    }

    /// <summary>
    /// Hides the unlock page, updates the clicked card's overlays and shows the upgrade page,
    /// matching what OnClickItem shows for an unlocked item.
    /// </summary>
    protected virtual void UnlockItemSuccess(ItemInfo info)
    {
        AudioManager.Instance.PlayAudio(AudioType.ItemUnlock);
        unlockBtn.SetActive(false);
        _item.UpdateLock();
        unlockInfo.SetActive(false);
        upgradeInfo.SetActive(true);
        UpgradeInfo(_item);
    }

    protected virtual int GetItemStar(Item item)
    {
        return item.Info.Star;
    }

    /// <summary>
    /// Passing true skips the preview card's UpdateLock. No index is passed, so table, seat and
    /// operation previews look up their star and figures with slot -1.
    /// </summary>
    protected virtual void UpgradeItemInit(Item item)
    {
        upgradeItem.Init(item.Info, OnClickItem, true);
    }

    protected virtual bool IsMaxLevel(Item item)
    {
        return item.Info.IsMaxLevel;
    }

    /// <summary>
    /// Refreshes the preview card, the button's max-level state, the cost, and one row per star
    /// level. Both the initial open and each successful upgrade redraw through here.
    /// </summary>
    protected virtual void UpgradeInfo(Item item)
    {
        UpgradeItemInit(item);

        // 是否满级
        bool isMax = IsMaxLevel(item);
        // At max level every child of upgradeBtn is hidden and then txtMax is shown, so these two
        // steps must stay in this order.
        foreach (Transform child in upgradeBtn.transform)
        {
            child.SetActive(!isMax);
        }

        upgradeBtn.transform.Find("txtMax").SetActive(isMax);

        upgradeCost.text = GetUpgradeCost(item.Info, _index).ToString();

        // 各星级效能文本
        int star = GetItemStar(item);
        // All rows turn gray first, and then rows up to the current star turn black. For example,
        // star 2 blackens rows 0 and 1. levelNames and StarEffectConfigs need at least as many
        // entries as levelDescribes.
        foreach (var txt in levelDescribes)
        {
            txt.color = Color.gray;
        }

        foreach (var txt in levelNames)
        {
            txt.color = Color.gray;
        }

        for (int i = 0; i < levelDescribes.Count; i++)
        {
            if (i + 1 <= star)
            {
                levelDescribes[i].color = Color.black;
                levelNames[i].color = Color.black;
            }

            levelDescribes[i].text = string.Empty;
            var config = item.Info.StarEffectConfigs[i];
            // Only the first positive field in this order is shown for each star; a star with none
            // leaves its row empty.
            if (config.UpRating > 0)
            {
                levelDescribes[i].text = string.Format(LocalizationManager.Instance.Get(401, levelDescribes[i], null, config.UpRating.ToString()), config.UpRating);
            }
            else if (config.UpPrice > 0)
            {
                levelDescribes[i].text = string.Format(LocalizationManager.Instance.Get(402, levelDescribes[i], null, config.UpPrice.ToString()), config.UpPrice);
            }
            else if (config.UpProductivity > 0)
            {
                levelDescribes[i].text = string.Format(LocalizationManager.Instance.Get(403, levelDescribes[i], null, config.UpProductivity.ToString()), config.UpProductivity);
            }
            else if (config.UpTip > 0)
            {
                levelDescribes[i].text = string.Format(LocalizationManager.Instance.Get(404, levelDescribes[i], null, config.UpTip.ToString()), config.UpTip);
            }
            else if (config.UpEatSpeed > 0)
            {
                levelDescribes[i].text = string.Format(LocalizationManager.Instance.Get(405, levelDescribes[i], null, config.UpEatSpeed.ToString()), config.UpEatSpeed);
            }
            else if (config.UpMaxTip > 0)
            {
                levelDescribes[i].text = string.Format(LocalizationManager.Instance.Get(406, levelDescribes[i], null, config.UpMaxTip.ToString()), config.UpMaxTip);
            }
            else if (config.DecOrderTime > 0)
            {
                levelDescribes[i].text = string.Format(LocalizationManager.Instance.Get(411, levelDescribes[i], null, config.DecOrderTime.ToString()), config.DecOrderTime);
            }
            else if (config.UpCustomerWaitTime > 0)
            {
                levelDescribes[i].text = string.Format(LocalizationManager.Instance.Get(412, levelDescribes[i], null, config.UpCustomerWaitTime.ToString()), config.UpCustomerWaitTime);
            }
        }
    }

    /// <summary>
    /// A per-slot cost from ItemModel wins; -1 or less means there is none. For example, -1 returns
    /// info.UpgradeCost, while 0 is shown as 0.
    /// </summary>
    private int GetUpgradeCost(ItemInfo info, int index)
    {
        var cost = this.GetModel<ItemModel>().GetUpgradeCostSpecial(info, index);
        if (cost <= -1)
        {
            return info.UpgradeCost;
        }

        return cost;
    }

    /// <summary>
    /// A click at max level only plays the sound. A failed upgrade always shows
    /// FailTip.MoneyNotEnough.
    /// </summary>
    protected virtual void OnClickUpgrade()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        if (IsMaxLevel(_item)) return;

        if (TryUpgradeItem(_item))
        {
            AudioManager.Instance.PlayAudio(AudioType.ItemLevelUp);
            UpgradeInfo(_item);
            UpdateNormalInfo(_item);
            RefreshItemGrid();
        }
        else
        {
            GameManager.Instance.ShowFailTip(FailTip.MoneyNotEnough);
            Debug.Log("升星失败 ");
        }
    }

    /// <summary>
    /// Virtual so subclasses can upgrade another way. The base passes only the ItemInfo, not the
    /// slot index.
    /// </summary>
    protected virtual bool TryUpgradeItem(Item item)
    {
        return this.GetModel<ItemModel>().TryUpgradeItem(item.Info);
    }
}

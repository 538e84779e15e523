/*
 * Shows the dish collection in the shared item panel in one of two views. The all view is a grid
 * of every dish whose theme and dish theme are both unlocked. A selected theme shows that theme's
 * dishes behind a per-theme unlock gate. RefreshItemGrid rebuilds whichever view _curThemeId
 * selects and then refreshes the hidden-dish details if they are open. Hidden dishes unlock once
 * the progress entries report enough collected items, and the theme gate opens once enough normal
 * dishes are unlocked; both buttons write to ThemeModel and then redraw.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DishPanel : ItemPanelBase
{
    [SerializeField]
    private GameObject dishConditionGrid;
    [SerializeField]
    private GameObject dishConditionTemplate;
    
    [Header("主题信息")]
    [SerializeField] protected GameObject allScroll;
    [SerializeField] protected GameObject themeScroll;
    [SerializeField] protected GameObject themeNormalView;
    [SerializeField] protected GameObject themeNormalGrid;
    [SerializeField] protected GameObject themeNormalItemTemplate;
    [SerializeField] protected TextMeshProUGUI normalUnlockCount;
    [SerializeField] protected Button normalUnlock;
    [SerializeField] private List<HideDishProgress> progressList;
    [SerializeField] private TextMeshProUGUI hideThemeName;
    [SerializeField] private TextMeshProUGUI collectCount;
    [SerializeField] private Button hideUnlockBtn;
    /// <summary>
    /// Set by UpdateHideInfo and read by OnClickHideUnlock, so the button acts on the progress last
    /// computed for _item.
    /// </summary>
    private bool _canUnlockHide;

    protected override void Awake()
    {
        base.Awake();
        
        hideUnlockBtn.onClick.AddListener(OnClickHideUnlock);
        normalUnlock.onClick.AddListener(OnClickNormalUnlock);
    }
    
    protected override void RefreshItemGrid()
    {
        // A theme id of zero or less selects the all view, and any positive id selects one theme's
        // scroll.
        allScroll.SetActive(_curThemeId <= 0);
        themeScroll.SetActive(_curThemeId > 0);
        //全部
        if (_curThemeId <= 0)
        {
            // Grid children are named by index and reused, and hiding them all first keeps extra
            // slots hidden. For example, 8 slots from an earlier pass and 5 dishes now leaves
            // slots 5 to 7 inactive.
            foreach (Transform child in itemGrid.transform)
            {
                child.gameObject.SetActive(false);
            }

            var infos = this.GetModel<ItemModel>().DishInfos;
            var index = 0;
            foreach (var info in infos)
            {
                bool unlocked = this.GetModel<ThemeModel>().IsThemeUnlocked(info.Value.ItemConfig.ThemeType);
                bool dishThemeUnlocked = this.GetModel<ThemeModel>().IsDishThemeUnlocked(info.Value.ItemConfig.ThemeType);
                // A dish is listed only when both its theme and that theme's dish set are
                // unlocked, so index counts shown dishes, not all dishes.
                if (unlocked && dishThemeUnlocked)
                {
                    Transform child = itemGrid.transform.Find($"{index}");
                    if (child == null)
                    {
                        child = Util.Clone(itemTemplate.transform, itemGrid.transform, index);
                    }

                    child.GetComponent<Item>().Init(info.Value, OnClickItem);
                    child.gameObject.SetActive(true);
                    index++;
                }
            }
        }
        //主题
        else
        {
            var themeModel = this.GetModel<ThemeModel>();
            var config = themeModel.ThemeConfigs[_curThemeId];
            // The count is compared against NormalDishNeedCount both in this label and in
            // OnClickNormalUnlock.
            var count = themeModel.GetThemeItemUnlockCount(config, false);
            normalUnlockCount.text =
                $"{LocalizationManager.Instance.Get(config.Name)}{LocalizationManager.Instance.Get(9022)} {count}/{config.NormalDishNeedCount}";

            var unlocked = themeModel.IsDishThemeUnlocked(_curThemeId);
            // Before the dish theme is unlocked only the unlock button is visible; afterwards only
            // the dish grid is.
            normalUnlock.SetActive(!unlocked);
            themeNormalView.SetActive(unlocked);
            foreach (Transform child in themeNormalGrid.transform)
            {
                child.gameObject.SetActive(false);
            }

            // Returning here leaves every grid slot hidden and also skips the hide-info refresh at
            // the end of the method.
            if (!this.GetModel<ThemeModel>().IsThemeUnlocked(config.ID))
            {
                return;
            }
            var infos = this.GetModel<ItemModel>().DishInfos;
            var index = 0;
            foreach (var info in infos)   
            {
                // Dishes are filtered by theme only; the dish-theme unlock state just decides
                // whether themeNormalView is visible.
                if (info.Value.ItemConfig.ThemeType == config.ID)
                {
                    Transform child = themeNormalGrid.transform.Find($"{index}");
                    if (child == null)
                    {
                        child = Util.Clone(themeNormalItemTemplate.transform, themeNormalGrid.transform, index);
                    }

                    child.GetComponent<Item>().Init(info.Value, OnClickItem);
                    child.gameObject.SetActive(true);
                    index++;
                }
            }
        }
        // Keeps the open hidden-dish details in step with the grid just rebuilt, using the last
        // clicked _item.
        if (hideInfo.activeSelf)
        {
            UpdateHideInfo(_item);
        }
    }

    protected override void UpdateUnlockInfo(Item item)
    {
        base.UpdateUnlockInfo(item);
        //1. 菜谱信息栏
        foreach (Transform child in dishConditionGrid.transform)
        {
            child.gameObject.SetActive(false);
        }
        // Each UnlockDishes entry is read as a pair, element 0 a theme and element 1 a dish count,
        // and feeds one DishCondition row.
        if (item.Info.UnlockDishes != null)
        {
            var i = 0;
            foreach (var themeInfo in item.Info.UnlockDishes)
            {
                var theme = themeInfo[0];
                var dishCount = themeInfo[1];
                
                Transform child = dishConditionGrid.transform.Find($"{i}");
                if (child == null)
                {
                    child = Util.Clone(dishConditionTemplate.transform, dishConditionGrid.transform, i);
                }

                child.GetComponent<DishCondition>().Init(theme, dishCount);
                child.gameObject.SetActive(true);
                i++;
            }
        }
    }

    protected override void UpdateHideInfo(Item item)
    {
        var themeConfig = this.GetModel<ThemeModel>().ThemeConfigs[item.Info.ItemConfig.ThemeType];
        hideThemeName.text = string.Format(LocalizationManager.Instance.Get(9012, hideThemeName, null, LocalizationManager.Instance.Get(themeConfig.Name)), LocalizationManager.Instance.Get(themeConfig.Name));

        var i = 0;
        var max = 0;
        // Each progress entry returns how many items it has collected and outputs how many it
        // needs, and both are summed. For example, entries giving 3 of 5 and 2 of 2 sum to 5 of 7,
        // so unlocking stays off. With an empty list both sums are 0 and the check passes.
        for (var index = 0; index < progressList.Count; index++)
        {
            var progress = progressList[index];
            i += progress.Init(item.Info.ItemConfig, index, out var need);
            max += need;
        }
        // test allows the unlock whatever the progress is.
        _canUnlockHide = i >= max || test;
        collectCount.text = string.Format(LocalizationManager.Instance.Get(9014, collectCount), i, max);
    }

    private void OnClickHideUnlock()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        if (_canUnlockHide)
        {
            // After the model change, the tile is re-initialised so it redraws, and clicking it
            // again refreshes the detail area.
            this.GetModel<ThemeModel>().SetCanHideItemShow(_item.Info.ID);
            _item.Init(_item.Info, OnClickItem);
            OnClickItem(_item);
        }
        else
        {
            TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6013));
        }
    }

    private void OnClickNormalUnlock()
    {
        var model = this.GetModel<ThemeModel>();
        var config = model.ThemeConfigs[_curThemeId];
        // The count is worked out again at click time rather than read back from the label.
        var count = model.GetThemeItemUnlockCount(config, false);
        if (count >= config.NormalDishNeedCount)
        {
            model.UnlockDishTheme(_curThemeId);
            // The redraw switches the theme view from the unlock button to the dish grid.
            RefreshItemGrid();
        }
        else
        {
            TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6013));
        }
    }
}

/*
 * Keeps the theme state of a QFramework model. OnInit loads four id lists from IStorage under
 * their field names, and each change saves its list again; the first configured theme is unlocked
 * if missing. Unlocking checks money and fishing level, and a theme reads unlocked only if its
 * DLC, when it has one, is installed. Counting methods tally a theme's unlocked dishes and its
 * restaurant, kitchen and front items. A theme's effect applies when each of the four counts meets
 * its configured target, and the boost getters sum the boosts of all such themes.
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;

public class ThemeModel : AbstractModel
{
    IStorage _storage;
    /// <summary>
    /// OnInit hands this to IStorage.InitValue under its own name with default 1; UseTheme only
    /// sets the value.
    /// </summary>
    public BindableProperty<int> UsingThemeId = new BindableProperty<int>(1);
    List<int> _unlockedThemeIds;
    public Dictionary<int, ThemeConfig> ThemeConfigs;
    public List<int> _unlockedHideItemIds;
    public List<int> _canShowHideItemIds;
    public List<int> _unlockedDishThemeIds;

    protected override void OnInit()
    {
        _storage = this.GetUtility<IStorage>();
        // Keys come from nameof, so renaming one of these fields changes its storage key and loses
        // what was saved under the old name.
        _unlockedThemeIds = _storage.Load<List<int>>(nameof(_unlockedThemeIds), new List<int>());
        _unlockedHideItemIds = _storage.Load<List<int>>(nameof(_unlockedHideItemIds), new List<int>());
        _canShowHideItemIds = _storage.Load<List<int>>(nameof(_canShowHideItemIds), new List<int>());
        // Dish theme 1 counts as unlocked when nothing has been saved yet.
        _unlockedDishThemeIds = _storage.Load<List<int>>(nameof(_unlockedDishThemeIds), new List<int>() { 1 });
        _storage.InitValue(UsingThemeId, nameof(UsingThemeId), 1);
        ThemeConfigs = ConfigLoader.GetConfigs<ThemeConfig>();
        // First needs an entry, so an empty ThemeConfigs throws here.
        if (!_unlockedThemeIds.Contains(ThemeConfigs.First().Value.ID))
        {
            UnlockTheme(ThemeConfigs.First().Value.ID);
        }
    }

    //解锁主题
    public bool TryUnlockTheme(int themeId, out FailTip failTip, bool test)
    {
        // The test flag, which skips both checks and the charge, works only in demo builds.
        if (!GameManager.Instance.IsDemo) test = false;
        bool isSuccess = false;
        failTip = FailTip.None;
        var gameModel = this.GetModel<GameModel>();
        // An id missing from ThemeConfigs throws here rather than failing with a tip.
        var config = ThemeConfigs[themeId];
        bool isMoneyOk = gameModel.Money.Value >= config.UnlockMoney || test;
        bool isLevelOk = this.GetModel<FishingModel>().FishingLevel >= config.UnlockLevel || test;
        // Money is checked first, so when both money and level fall short the tip is
        // MoneyNotEnough.
        if (!isMoneyOk)
        {
            failTip = FailTip.MoneyNotEnough;
        }
        else if (!isLevelOk)
        {
            failTip = FailTip.LevelNotEnough;
        }
        else
        {
            isSuccess = true;
            UnlockTheme(themeId);
            if (!test)
                gameModel.Money.Value -= config.UnlockMoney;
            // The achievement gets the count after this unlock; a repeated unlock does not raise
            // it.
            this.GetModel<SteamAchievementModel>().UnlockTheme(GetUnlockedThemeCount());
        }
        return isSuccess;
    }

    //主题是否已解锁
    public bool IsThemeUnlocked(int themeId)
    {
        // A DLC theme unlocked earlier reads as locked while no DLC is installed, though it stays
        // in the saved list.
        return _unlockedThemeIds.Contains(themeId) && HadDlc(ThemeConfigs[themeId]);
    }

    public int GetUnlockedThemeCount()
    {
        // Counts every saved id, DLC or not, unlike IsThemeUnlocked.
        return _unlockedThemeIds.Count;
    }

    //主题是否正在使用
    public bool IsThemeUsing(int themeId)
    {
        return UsingThemeId.Value == themeId;
    }

    //使用主题
    public void UseTheme(int themeId)
    {
        UsingThemeId.Value = themeId;
    }

    public bool IsThemeHideItemUnlocked(int itemId)
    {
        return _unlockedHideItemIds.Contains(itemId);
    }

    public void UnlockThemeHideItem(int itemId)
    {
        if (!_unlockedHideItemIds.Contains(itemId))
            _unlockedHideItemIds.Add(itemId);
        // Saves even when the id was already there, then also marks the item showable.
        _storage.Save(nameof(_unlockedHideItemIds), _unlockedHideItemIds);
        SetCanHideItemShow(itemId);
    }

    public bool IsDishThemeUnlocked(int itemId)
    {
        return _unlockedDishThemeIds.Contains(itemId);
    }

    public void UnlockDishTheme(int itemId)
    {
        if (!_unlockedDishThemeIds.Contains(itemId))
            _unlockedDishThemeIds.Add(itemId);
        _storage.Save(nameof(_unlockedDishThemeIds), _unlockedDishThemeIds);
    }

    public bool CanHideItemShow(int itemId)
    {
        // An item is shown if it was marked showable, its hidden unlock is owned, or ItemModel
        // reports it unlocked.
        return _canShowHideItemIds.Contains(itemId) || IsThemeHideItemUnlocked(itemId) || this.GetModel<ItemModel>().IsItemUnlocked(itemId);
    }

    public void SetCanHideItemShow(int itemId)
    {
        if (!_canShowHideItemIds.Contains(itemId))
            _canShowHideItemIds.Add(itemId);
        _storage.Save(nameof(_canShowHideItemIds), _canShowHideItemIds);
    }

    public int GetThemeItemUnlockCount(ThemeConfig config, bool isHide)
    {
        int count = 0;
        // isHide picks type 2, unlocked hidden items, otherwise type 1; see IsItemTypeOk.
        count += GetThemeRestaurantCount(config.ID, isHide ? 2 : 1);
        count += GetThemeKitchenCount(config.ID, isHide ? 2 : 1);
        count += GetThemeFrontCount(config.ID, isHide ? 2 : 1);
        return count;
    }
    /// <summary>
    /// type 0:主题全部料理 1：主题菜单上料理 2：主题菜单下料理
    /// </summary>
    public int GetThemeDishCount(int themeId, int type)
    {
        var infos = this.GetModel<ItemModel>().DishInfos;
        return GetThemeInfoCount(themeId, infos, type);
    }

    private int GetThemeInfoCount(int themeId, Dictionary<int, ItemInfo> infos, int type)
    {
        // The theme id is looked up in the config table, and its ID is compared with each item's
        // ThemeType; only unlocked infos count.
        int id = ConfigLoader.GetConfig<ThemeConfig>(themeId).ID;
        int count = 0;
        foreach (var kvp in infos)
        {
            if (kvp.Value.IsUnlocked && kvp.Value.ItemConfig.ThemeType == id && IsItemTypeOk(kvp.Key, type))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    ///  type 0:主题全部物品 1：主题表格上物品 2：主题菜单下物品
    /// </summary>
    public int GetThemeRestaurantCount(int themeId, int type)
    {
        int id = ConfigLoader.GetConfig<ThemeConfig>(themeId).ID;
        var model = this.GetModel<ItemModel>();
        int count = 0;
        // Tables and seats are both scanned; an item id listed more than once counts once per
        // listing.
        foreach (var item in model.UnlockTableInfos)
        {
            foreach (var itemId in item.Value.ItemIds)
            {
                if (ConfigLoader.GetConfig<ItemConfig>(itemId).ThemeType == id && IsItemTypeOk(itemId, type))
                {
                    count++;
                }
            }
        }
        foreach (var item in model.UnlockSeatInfos)
        {
            foreach (var itemId in item.Value.ItemIds)
            {
                if (ConfigLoader.GetConfig<ItemConfig>(itemId).ThemeType == id && IsItemTypeOk(itemId, type))
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Type 0 passes everything, 1 needs HideType 3, and 2 needs HideType 4 plus an owned hidden
    /// unlock; any other type passes nothing, so the counts come out 0.
    /// </summary>
    private bool IsItemTypeOk(int id, int type)
    {
        bool isOk = false;
        var config = ConfigLoader.GetConfig<ItemConfig>(id);
        if (type == 0)
        {
            isOk = true;
        }
        else if (type == 1)
        {
            isOk = config.HideType == 3;
        }
        else if (type == 2)
        {
            isOk = config.HideType == 4 && IsThemeHideItemUnlocked(id);
        }
        return isOk;
    }
    public int GetThemeKitchenCount(int themeId, int type)
    {
        int id = ConfigLoader.GetConfig<ThemeConfig>(themeId).ID;
        var model = this.GetModel<ItemModel>();
        int count = 0;
        foreach (var item in model.UnlockOperationInfos)
        {
            foreach (var itemId in item.Value.ItemIds)
            {
                if (ConfigLoader.GetConfig<ItemConfig>(itemId).ThemeType == id && IsItemTypeOk(itemId, type))
                {
                    count++;
                }
            }
        }
        // The kitchen count is the operation items plus the unlocked KitchenOtherInfos entries.
        count += GetThemeInfoCount(themeId, model.KitchenOtherInfos, type);
        return count;
    }

    public int GetThemeFrontCount(int themeId, int type)
    {
        var model = this.GetModel<ItemModel>();
        return GetThemeInfoCount(themeId, model.FrontInfos, type) + GetThemeInfoCount(themeId, model.FrontOtherInfos, type);
    }

    public List<ThemeConfig> GetThemeConfigs()
    {
        List<ThemeConfig> configs = new List<ThemeConfig>();
        foreach (var item in ThemeConfigs)
        {
            // Demo and playtest builds drop themes flagged HideInDemo, and DLC themes are listed
            // only when HadDlc passes.
            if ((GameManager.Instance.IsDemo || GameManager.Instance.IsPlaytest) && item.Value.HideInDemo)
            {
                continue;
            }
            if (HadDlc(item.Value))
                configs.Add(item.Value);
        }
        return configs;
    }

    //主题效果是否生效
    public bool IsThemeItemEffectUnlocked(int themeId)
    {
        if (GameManager.Instance.IsDemo || GameManager.Instance.IsPlaytest)
        {
            if (ThemeConfigs[themeId].HideInDemo)
            {
                return false;
            }
        }
        // Each of the four categories must reach its target; a category whose config gives fewer
        // than two numbers has target 0 and always passes.
        if (GetThemeProgress(ThemeConfigs[themeId], 0, out int targetCount, out var itemId) < targetCount) return false;
        if (GetThemeProgress(ThemeConfigs[themeId], 1, out targetCount, out itemId) < targetCount) return false;
        if (GetThemeProgress(ThemeConfigs[themeId], 2, out targetCount, out itemId) < targetCount) return false;
        if (GetThemeProgress(ThemeConfigs[themeId], 3, out targetCount, out itemId) < targetCount) return false;
        return true;
    }

    /// <summary>
    /// Index 0 to 3 picks dishes, restaurant, kitchen or front, and the count is always for type 0.
    /// The parsed config string's first number becomes itemId and its second targetCount, so a list
    /// of 7 and 5 needs five items. Any other index returns 0 with target 0.
    /// </summary>
    public int GetThemeProgress(ThemeConfig config, int index, out int targetCount, out int itemId)
    {
        List<int> list = null;
        targetCount = 0;
        itemId = 0;
        int count = 0;
        switch (index)
        {
            case 0:
                list = Util.ParseStringToIntList(config.DishInfo);
                count = GetThemeDishCount(config.ID, 0);
                break;
            case 1:
                list = Util.ParseStringToIntList(config.RestaurantInfo);
                count = GetThemeRestaurantCount(config.ID, 0);
                break;
            case 2:
                list = Util.ParseStringToIntList(config.KitchenInfo);
                count = GetThemeKitchenCount(config.ID, 0);
                break;
            case 3:
                list = Util.ParseStringToIntList(config.FrontInfo);
                count = GetThemeFrontCount(config.ID, 0);
                break;
            default:
                break;
        }
        if (list != null && list.Count > 1)
        {
            itemId = list[0];
            targetCount = list[1];
        }
        return count;
    }

    public int GetBoostCustomerCount()
    {
        return GetBoostSum(config => config.BoostCount);
    }

    public int GetBoostTicketLimit()
    {
        return GetBoostSum(config => config.BoostTicketLimit);
    }

    public int GetBoostTicketRatio()
    {
        return GetBoostSum(config => config.BoostTicketRatio);
    }

    public int GetBoostBoardRatio()
    {
        return GetBoostSum(config => config.BoostBoardRatio);
    }

    /// <summary>
    /// Recomputed on every call by checking every theme's four counts; nothing is cached.
    /// </summary>
    private int GetBoostSum(System.Func<ThemeConfig, int> selector)
    {
        int ans = 0;
        foreach (var item in ThemeConfigs)
        {
            //如果主题成就符合，则技能增加
            if (IsThemeItemEffectUnlocked(item.Key))
            {
                ans += selector(item.Value);
            }
        }
        return ans;
    }

    /// <summary>
    /// Adds every configured theme, DLC ones included, with one save at the end.
    /// </summary>
    public void UnlockAllThemes()
    {
        foreach (var item in ThemeConfigs)
        {
            if (!_unlockedThemeIds.Contains(item.Key))
                _unlockedThemeIds.Add(item.Key);
        }
        _storage.Save(nameof(_unlockedThemeIds), _unlockedThemeIds);
    }

    public void UnlockTheme(int themeId)
    {
        // The duplicate guard keeps the list a set, so a repeated unlock does not grow the count.
        if (!_unlockedThemeIds.Contains(themeId))
            _unlockedThemeIds.Add(themeId);
        _storage.Save(nameof(_unlockedThemeIds), _unlockedThemeIds);

    }

    public bool HadDlc(ThemeConfig config)
    {
        // Every DLC theme depends on the same install check, which takes no argument.
        return !config.IsDlc || (config.IsDlc && SteamManager.IsDlcInstalled());
    }

    /// <summary>
    /// Only a theme in use is switched, to the first configured theme; the unlock list is left as
    /// it is, and IsThemeUnlocked hides the theme through HadDlc.
    /// </summary>
    public void UninstallDlcHandler(int dlcThemeID)
    {
        //如果正在使用 则切换到主题一
        if (IsThemeUsing(dlcThemeID))
        {
            UseTheme(ThemeConfigs.First().Value.ID);
            Debug.Log("卸载了dlc，自动使用第一个主题");
        }
    }
}

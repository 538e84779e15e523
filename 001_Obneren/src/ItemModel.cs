/*
 * Keeps the player's furniture, dish and kitchen items: which are unlocked, which one is in use
 * for each type, their star levels, and per-slot state for tables, seats and kitchen operation
 * counters. OnInit must run first. It loads every persisted dictionary through IStorage and builds
 * one ItemInfo per ItemConfig, filing each one into category lookups by ItemType and by
 * Classification. Unlock, upgrade and use calls change these records and save the dictionary they
 * touched under its own storage key. They then push changes outward: score and money to GameModel,
 * stats to SteamAchievementModel, task progress to TaskModel, and scene refreshes to GameManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using LitJson;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// 家具和物品相关系统Model
/// </summary>
public class ItemModel : QFramework.AbstractModel
{
    /// <summary>
    /// Holds the persisted unlock flag and star for each item ID, saved under "_savedItemInfos".
    /// Each ItemInfo built in OnInit wraps the record with the same ID.
    /// </summary>
    private Dictionary<int, SaveItemInfo> _savedItemInfos = new();
    /// <summary>
    /// Every ItemInfo by ID, whatever its category. This is the source for counts, tips, unlock-all
    /// and full-star checks.
    /// </summary>
    private Dictionary<int, ItemInfo> _itemInfos = new();
    /// <summary>
    /// Items whose ItemType is Dish, filled in OnInit. The category dictionaries below are filled
    /// the same way and share ItemInfo objects with _itemInfos.
    /// </summary>
    public Dictionary<int, ItemInfo> DishInfos = new();

    /// <summary>
    /// How many of each dish ID have been made. Dish unlock conditions read this.
    /// </summary>
    private Dictionary<int, int> MadeDish = new();
    /// <summary>
    /// Raised after every MakeDish call, once the counts are saved.
    /// </summary>
    public QFramework.EasyEvent OnMadeDish = new();

    /// <summary>
    /// One in-use item ID per ItemType, for items that are not kept per slot. SetItemUsing
    /// overwrites the entry for its type.
    /// </summary>
    public Dictionary<ItemType, int>
        ItemUsingDic = new(); //当前正在使用的物品

    /// <summary>
    /// Catalog of all table items by item ID. Per-slot state lives in UnlockTableInfos, which is
    /// keyed by table slot index, not item ID.
    /// </summary>
    public Dictionary<int, ItemInfo> TableInfos = new();
    /// <summary>
    /// Number of table slots created so far, persisted on its own. UnlockTable raises it each time
    /// it adds a new slot index, so it follows UnlockTableInfos.Count.
    /// </summary>
    public QFramework.BindableProperty<int> UnlockTableCount = new(0);
    public Dictionary<int, UnlockTableInfo> UnlockTableInfos = new();

    /// <summary>
    /// Catalog of seat items. UnlockSeatInfos holds per-slot seat state keyed by the same table
    /// slot index as the tables.
    /// </summary>
    public Dictionary<int, ItemInfo> SeatsInfos = new();
    public Dictionary<int, UnlockSeatInfo> UnlockSeatInfos = new();

    public Dictionary<int, ItemInfo> KitchenOperationInfos = new();
    /// <summary>
    /// Number of operation slots created so far. It is raised whenever a new key is added to
    /// UnlockOperationInfos.
    /// </summary>
    public QFramework.BindableProperty<int> UnlockOperationCount = new(0);
    public Dictionary<int, UnlockOperationInfo> UnlockOperationInfos = new();

    /// <summary>
    /// Items whose Classification is KitchenOther. This and the two front-yard dictionaries are
    /// keyed on config.Type, not on ItemType.
    /// </summary>
    public Dictionary<int, ItemInfo> KitchenOtherInfos = new();

    public Dictionary<int, ItemInfo> FrontInfos = new();
    public Dictionary<int, ItemInfo> FrontOtherInfos = new();

    private IStorage _storage;

    protected override void OnInit()
    {
        // Storage must be fetched before any Load or InitValue call below.
        _storage = this.GetUtility<IStorage>();
        _savedItemInfos =
            _storage.Load("_savedItemInfos", new Dictionary<int, SaveItemInfo>());
        MadeDish = _storage.Load("MadeDish",
            new Dictionary<int, int>());

        // InitValue ties the bindable count to its storage key and starts it at 0 when nothing is
        // saved.
        _storage.InitValue(UnlockTableCount, "UnlockTableCount", 0);
        UnlockTableInfos = _storage.Load("UnlockTableInfos",
            new Dictionary<int, UnlockTableInfo>());
        UnlockSeatInfos = _storage.Load("UnlockSeatInfos",
            new Dictionary<int, UnlockSeatInfo>());
        ItemUsingDic = _storage.Load("ItemUsingDic",
            new Dictionary<ItemType, int>());

        _storage.InitValue(UnlockOperationCount, "UnlockOperationCount", 0);
        UnlockOperationInfos = _storage.Load("UnlockOperationInfos",
            new Dictionary<int, UnlockOperationInfo>());


        // Builds the runtime view from config: one ItemInfo per config row, each backed by the
        // saved record for that ID.
        var configs = ConfigLoader.GetConfigsList<ItemConfig>();
        bool createSaveInfo = false;
        foreach (var config in configs)
        {
            // TryAdd is true only when this config had no saved record yet, so a new record is
            // created for it and the flag stays set. The ItemInfo is built on that same saved
            // record, so later changes to IsUnlocked or Star write through to what gets saved.
            createSaveInfo |= _savedItemInfos.TryAdd(config.ID, new SaveItemInfo(config.ID));
            ItemInfo info = new ItemInfo(config,
                _savedItemInfos[config.ID]);

            //处理特殊物品，使用按钮关联
            if (config.ItemType == (int)ItemType.Dish)
            {
                DishInfos.Add(info.ID, info);
            }
            else if (config.ItemType == (int)ItemType.Table)
            {
                TableInfos.Add(info.ID, info);
            }
            else if (config.ItemType == (int)ItemType.Seat)
            {
                SeatsInfos.Add(info.ID, info);
            }
            else if (config.ItemType == (int)ItemType.Operation)
            {
                KitchenOperationInfos.Add(info.ID, info);
            }

            // The classification checks do not depend on the ItemType chain above. One item can
            // therefore land in one ItemType dictionary and also in one classification dictionary.
            // Dictionary.Add throws if two configs share an ID.
            if (config.Type == (int)Classification.KitchenOther)
            {
                KitchenOtherInfos.Add(info.ID, info);
            }

            if (config.Type == (int)Classification.FrontYard)
            {
                FrontInfos.Add(info.ID, info);
            }

            if (config.Type == (int)Classification.FrontYardOther)
            {
                FrontOtherInfos.Add(info.ID, info);
            }


            _itemInfos.Add(info.ID, info);
        }

        // A save happens only when new records were created, so a launch that adds no configs
        // writes nothing here.
        if (createSaveInfo)
        {
            SaveItemInfo();
        }
    }

    /// <summary>
    /// 如果没有桌子信息，认为是初次用户，解锁基础家具和物品
    /// </summary>
    public void InitEmptySave()
    {
        // A table count of zero marks a fresh save. Every call here passes false for
        // setStatAchievement, so starting items do not count toward achievements. UnlockTable
        // still reports task progress.
        if ((int)UnlockTableCount == 0)
        {
            //无存档，解锁并使用第一个桌子、椅子和操作台
            UnlockTable(TableInfos.First().Value, 0, false);
            // The UnlockTable call just above created slot 0 for the first table, which also added
            // the first seat to slot 0. These lines set the global unlocked flags for that table
            // and seat.
            UnlockItemInfo(TableInfos.First().Value, false);
            UnlockItemInfo(SeatsInfos.First().Value, false);

            // A second slot, index 1, gets the same first table and, through UnlockTable, its own
            // first seat. A new save therefore starts with two table slots and one operation slot.
            UnlockTable(TableInfos.First().Value, 1, false);
            UnlockKitchenOperation(KitchenOperationInfos.First().Value, 0, false);
            UnlockItemInfo(KitchenOperationInfos.First().Value, false);


            // Only one dish is unlocked. DishInfos must not be empty, or First() throws.
            var info = DishInfos.First().Value;
            UnlockItemInfo(info, false);

            //解锁并使用现有其所有其他非dlc物品
            UnlockKitchenOtherItem(ItemType.PickUpCounter, false);
            // Kitchen and front-yard basics use the default theme 1 and are set as in use, which
            // builds their placeables.
            UnlockKitchenOtherItem(ItemType.KitchenWall, false);
            UnlockKitchenOtherItem(ItemType.KitchenFloor, false);


            UnlockFrontItem(ItemType.CashRegister, FrontInfos, false);
            UnlockFrontItem(ItemType.Wall, FrontInfos, false);
            UnlockFrontItem(ItemType.Floor, FrontInfos, false);
            UnlockFrontItem(ItemType.Door, FrontInfos, false);


            // Window1 is looked up in FrontOtherInfos, not in FrontInfos.
            UnlockFrontItem(ItemType.Window1, FrontOtherInfos, false);

            // UnlockItemInfo never writes storage, so this single save persists every flag set
            // above.
            SaveItemInfo();
        }
    }
    


    /// <summary>
    /// 解锁dlc物品
    /// </summary>
    public void UnlockDlcItems(int dlcId)
    {
        Debug.Log("解锁dlc物品");
        //桌子椅子
        var table = TableInfos.First(x => x.Value.ItemConfig.ThemeType == dlcId).Value;
        // First with a predicate throws if no table or seat has ThemeType equal to dlcId.
        var seat = SeatsInfos.First(x => x.Value.ItemConfig.ThemeType == dlcId).Value;
        // Only table slots that already exist get the DLC table and seat. Passing false for setUse
        // adds them as owned without replacing what each slot shows.
        foreach (var info in UnlockTableInfos)
        {
            UnlockTable(table, info.Key, true, false);
            UnlockItemInfo(table, true);

            UnlockSeat(seat.ID, info.Key, true, false);
            UnlockItemInfo(seat, true);
        }

        //front
        UnlockFrontItem(ItemType.Plant, FrontInfos, true, dlcId, false);
        // Front and kitchen DLC items are matched by type and by the dlcId theme, and are unlocked
        // without being put in use. In UnlockFrontItem, a type with no DLC item only logs.
        UnlockFrontItem(ItemType.Floor, FrontInfos, true, dlcId, false);
        UnlockFrontItem(ItemType.Wall, FrontInfos, true, dlcId, false);
        UnlockFrontItem(ItemType.Balcony, FrontInfos, true, dlcId, false);

        //kitchen
        UnlockKitchenOtherItem(ItemType.KitchenWall, true, dlcId, false);
        UnlockKitchenOtherItem(ItemType.KitchenFloor, true, dlcId, false);


        // One save covers the global flags set by all the UnlockItemInfo calls above.
        SaveItemInfo();
    }

    /// <summary>
    /// 卸载dlc前需处理的逻辑
    /// </summary>
    public void UninstallDlcHandler(int dlcThemeID)
    {
        // Each slot first drops any used item from this theme. SetTables then rebuilds the scene
        // from the reset slot state, before the single-use item types are handled.
        foreach (var info in UnlockTableInfos)
        {
            info.Value.ResetUsedItemAfterUninstallDlc(dlcThemeID);
        }

        foreach (var info in UnlockSeatInfos)
        {
            info.Value.ResetUsedItemAfterUninstallDlc(dlcThemeID);
        }

        GameManager.Instance.SetTables(false, true);

        //front

        UninstallItem(dlcThemeID, ItemType.Plant, FrontInfos);
        // Each call acts only when the type's current in-use item carries the removed theme.
        UninstallItem(dlcThemeID, ItemType.Floor, FrontInfos);
        UninstallItem(dlcThemeID, ItemType.Wall, FrontInfos);
        UninstallItem(dlcThemeID, ItemType.Balcony, FrontInfos);

        //kitchen
        UninstallItem(dlcThemeID, ItemType.KitchenWall, KitchenOtherInfos);
        UninstallItem(dlcThemeID, ItemType.KitchenFloor, KitchenOtherInfos);
    }

    private void UninstallItem(int dlcThemeID, ItemType itemType, Dictionary<int, ItemInfo> infos)
    {
        // GetUsingItemInfo returns the config, or null when nothing of this type is in use.
        var info = GetUsingItemInfo(itemType); //使用中的物品

        if (info != null && info.ThemeType == dlcThemeID) //想卸载的dlc
        {
            bool hadTrySetUsing = false;
            //查找该类型的物品已解锁的普通物品，设置为使用
            foreach (var itemInfo in infos)
            {
                // Each unlocked non-DLC item of the type is set in use in turn. Every SetItemUsing
                // overwrites ItemUsingDic[itemType], so the last item the loop reaches stays in
                // use. With two such walls, both are applied and the second one enumerated
                // remains.
                if (itemInfo.Value.ItemConfig.ThemeType != dlcThemeID &&
                    itemInfo.Value.ItemType == itemType &&
                    itemInfo.Value.IsUnlocked)
                {
                    SetItemUsing(itemInfo.Value);
                    hadTrySetUsing = true;
                }
            }

            if (hadTrySetUsing) //还有已解锁的可用物品，重新生成该物品
            {
                // SetItemUsing already refreshed the placeable for each candidate. This call
                // rebuilds it once more for the item left in use.
                GameManager.Instance.SetPlaceable(itemType);
            }
            else //所有已解锁物品均为同一主题，只能禁用
            {
                // When there is no replacement, the in-use entry still names the DLC item and the
                // type's placeable is only hidden.
                GameManager.Instance.placeables[itemType].SetActive(false);
            }
        }
    }

    /// <summary>
    /// themeId defaults to 1, and setStatAchievement is passed on to UnlockItemInfo. Find returns
    /// the first item that matches both the type and the theme.
    /// </summary>
    private void UnlockFrontItem(ItemType itemType, Dictionary<int, ItemInfo> infos, bool setStatAchievement = true,
        int themeId = 1, bool setUse = true)
    {
        var front = infos.Select(info => info.Value).ToList().Find(info =>
            info.ItemType == itemType && info.ItemConfig.ThemeType == themeId);
        if (front != null)
        {
            UnlockItemInfo(front, setStatAchievement);
            if (setUse)
            {
                SetItemUsing(front);
            }
        }
        else
        {
            Debug.Log("未找到对应类型的前院物品 " + itemType);
        }
    }

    private void UnlockKitchenOtherItem(ItemType itemType, bool setStatAchievement = true, int themeId = 1,
        bool setUse = true)
    {
        // Same type-and-theme lookup as UnlockFrontItem, but over KitchenOtherInfos.
        var front = KitchenOtherInfos.Select(info => info.Value).ToList().Find(info =>
            info.ItemType == itemType && info.ItemConfig.ThemeType == themeId);

        UnlockItemInfo(front, setStatAchievement);
        if (setUse)
        {
            SetItemUsing(front);
        }
    }


    /// <summary>
    /// 保存已获得的物品信息
    /// </summary>
    private void SaveItemInfo() =>
        _storage.Save(("_savedItemInfos"), _savedItemInfos);

    /// <summary>
    /// 金色光环-全物品解锁
    /// </summary>
    public void UnlockAllItems()
    {
        //本体物品
        //桌子
        for (int i = 0; i < GameManager.Instance.TableCount; i++)
        {
            // For every table slot index below GameManager's TableCount, each table item is
            // unlocked on that slot. Missing slots are created along the way, which raises
            // UnlockTableCount and adds the first seat. Stat calls use the defaults, so they fire.
            foreach (var item in TableInfos)
            {
                UnlockTable(item.Value, i);
            }
        }

        //椅子
        for (int i = 0; i < GameManager.Instance.TableCount; i++)
        {
            foreach (var item in SeatsInfos)
            {
                // UnlockSeat takes the item ID (item.Key), while UnlockTable takes the ItemInfo.
                UnlockSeat(item.Key, i);
            }
        }

        //操作台
        for (int i = 0; i < GameManager.Instance.OperationCount; i++)
        {
            foreach (var item in KitchenOperationInfos)
            {
                // Operation slots below OperationCount are filled the same way, and new indexes
                // raise UnlockOperationCount.
                UnlockKitchenOperation(item.Value, i);
            }
        }


        //dlc物品
        foreach (var item in _itemInfos)
        {
            // Sets the global flag of every item, DLC items included. No money is charged, no
            // score is added and nothing in use changes. Per-type achievement stats fire, because
            // setStatAchievement defaults to true.
            UnlockItemInfo(item.Value);
        }


        SaveItemInfo();
    }

    /// <summary>
    /// 满降类-默认物品全升级最大
    /// </summary>
    public void UpgradeAllItemsMax()
    {
        // Covers every item, locked or not, and charges no money. Each star step adds that star's
        // UpRating to the score.
        foreach (var info in _itemInfos)
        {
            var itemInfo = info.Value;
            if (itemInfo.ItemType == ItemType.Table) //如果是桌子，需要加上每张桌子上的物品
            {
                // Slot items are raised slot by slot. UnlockTableInfos must hold every index below
                // TableCount, or the indexer throws KeyNotFoundException. The same holds for seats
                // and operations below.
                for (int i = 0; i < GameManager.Instance.TableCount; i++)
                {
                    while (!UnlockTableInfos[i].IsMaxStar(itemInfo.ID))
                    {
                        UpgradeTable(i, itemInfo.ID);
                    }
                }
            }
            else if (itemInfo.ItemType == ItemType.Seat) //椅子也有单独的物品
            {
                for (int i = 0; i < GameManager.Instance.TableCount; i++)
                {
                    while (!UnlockSeatInfos[i].IsMaxStar(itemInfo.ID))
                    {
                        UpgradeSeat(i, itemInfo.ID);
                    }
                }
            }
            else if (itemInfo.ItemType == ItemType.Operation) //操作台也有单独的物品
            {
                for (int i = 0; i < GameManager.Instance.OperationCount; i++)
                {
                    while (!UnlockOperationInfos[i].IsMaxStar(itemInfo.ID))
                    {
                        UpgradeOperation(i, itemInfo.ID);
                    }
                }
            }
            else
            {
                // Non-slot items step up one star at a time until IsMaxLevel. For example, star 2
                // of a maximum of 5 gives three Upgrade calls and three UpRating additions, each
                // read from the star just reached.
                while (!itemInfo.IsMaxLevel)
                {
                    itemInfo.Upgrade(1);
                    
                    //存储星级
                    _savedItemInfos[itemInfo.ID].Star = itemInfo.Star;

                    if (itemInfo.CurStarEffectConfig != null)
                    {
                        this.GetModel<GameModel>().Score.Value += itemInfo.CurStarEffectConfig.UpRating;
                    }
                }
            }
        }

        // The achievement is checked once, after all upgrades are done.
        if (IsAllItemFullStar())
        {
            this.GetModel<SteamAchievementModel>().AllItemFullStar(1);
        }

        SaveItemInfo();
    }

    /// <summary>
    /// 是否全物品满级
    /// </summary>
    public bool IsAllItemFullStar()
    {
        // Any locked item makes the answer false at once, so full stars also require every item to
        // be unlocked.
        foreach (var info in _itemInfos)
        {
            if (!info.Value.IsUnlocked)
            {
                return false;
            }

            ItemInfo config = info.Value;
            if (config.ItemType == ItemType.Table) //如果是桌子，需要加上每张桌子上的物品
            {
                for (int i = 0; i < GameManager.Instance.TableCount; i++)
                {
                    // A slot item counts as full only when every slot index below TableCount or
                    // OperationCount reports max star for this ID. Each of those indexes must
                    // exist.
                    if (!UnlockTableInfos[i].IsMaxStar(config.ID))
                    {
                        return false;
                    }
                }
            }
            else if (config.ItemType == ItemType.Seat) //椅子也有单独的物品
            {
                for (int i = 0; i < GameManager.Instance.TableCount; i++)
                {
                    if (!UnlockSeatInfos[i].IsMaxStar(config.ID))
                    {
                        return false;
                    }
                }
            }
            else if (config.ItemType == ItemType.Operation) //操作台也有
            {
                for (int i = 0; i < GameManager.Instance.OperationCount; i++)
                {
                    if (!UnlockOperationInfos[i].IsMaxStar(config.ID))
                    {
                        return false;
                    }
                }
            }
            else if (info.Value.IsMaxLevel == false)
            {
                // Non-slot items fall back to their own IsMaxLevel.
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 制作特定id的菜，使完成丰盛佳宴成就的数量+1
    /// </summary>
    /// <param name="id">菜品id</param>
    public void MakeDish(int id, int count)
    {
        // TryAdd stores count for a dish seen for the first time; otherwise the count is added to
        // the total. Example: MakeDish(5, 2) then MakeDish(5, 3) leaves 5 for ID 5.
        if (!MadeDish.TryAdd(id, count))
        {
            MadeDish[id] += count;
        }

        // The whole dictionary is saved on every call, then listeners are told.
        _storage.Save("MadeDish", MadeDish);
        OnMadeDish.Trigger();
    }

    /// <summary>
    /// Dish IDs never made read as 0.
    /// </summary>
    public int GetMadeDishCount(int id) => MadeDish.GetValueOrDefault(id);


    /// <summary>
    /// 解锁物品并将其设为使用
    /// </summary>
    /// <param name="info"></param>
    /// <param name="failTip"></param>
    /// <param name="test">测试模式：不检测也不扣除资源</param>
    /// <returns></returns>
    public bool TryUnlockItem(ItemInfo info, out FailTip failTip, bool test)
    {
        var hasUnlocked = false;
        failTip = FailTip.None;

        var model = this.GetModel<GameModel>();
        // test forces all three checks to true. Score is only compared here, never spent.
        var hasEnoughMoney = model.Money.Value >= info.ItemConfig.UnlockMoney || test;
        var hasEnoughScore = model.Score.Value >= info.ItemConfig.UnlockScore || test;
        // Only dishes carry a made-dish condition; every other type passes this check.
        var conditionIsComplete = info.ItemType != ItemType.Dish || IsDishConditionComplete(info) || test;

        // Failures are reported in a fixed order: condition, then score, then money, and only the
        // first is returned. Example: condition met, score enough, money 100 against an
        // UnlockMoney of 150 gives MoneyNotEnough, with no state changed.
        if (!conditionIsComplete)
        {
            failTip = FailTip.ConditionNotComplete;
        }
        else if (!hasEnoughScore)
        {
            failTip = FailTip.ScoreNotEnough;
        }
        else if (!hasEnoughMoney)
        {
            failTip = FailTip.MoneyNotEnough;
        }
        else
        {
            hasUnlocked = true;
            UnlockItemInfo(info);
            SaveItemInfo();
            if (!test)
            {
                // Money is spent only outside test mode, but the item's Score reward is added in
                // both cases.
                model.Money.Value -= info.ItemConfig.UnlockMoney;
            }

            model.Score.Value += info.ItemConfig.Score;

            // Recipes and restaurant tables are not put into ItemUsingDic. Tables are placed per
            // slot instead.
            if (info.Classification != Classification.Recipe && info.Classification != Classification.RestaurantTable)
            {
                SetItemUsing(info);
            }
        }

        return hasUnlocked;
    }


    /// <summary>
    /// 解锁物品信息
    /// </summary>
    private void UnlockItemInfo(ItemInfo info, bool setStatAchievement = true)
    {
        // Both the ItemInfo and its saved record are flagged. The caller must call SaveItemInfo,
        // because this method writes nothing to storage.
        info.IsUnlocked = true;
        _savedItemInfos[info.ID].IsUnlocked = true;
        if (info.ItemType == ItemType.Dish && setStatAchievement)
        {
            // Each achievement count is taken after the flag is set, so it includes this item. For
            // example, unlocking a second cash register passes 2 to UnlockCashier. All these stat
            // calls are skipped when setStatAchievement is false.
            this.GetModel<SteamAchievementModel>().UnlockDish(GetUnlockedDishCount());
        }

        if (info.ItemType == ItemType.CashRegister && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockCashier(GetUnlockedItemCount(ItemType.CashRegister));
        }

        if (info.ItemType == ItemType.DessertTable && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockDessertTable(GetUnlockedItemCount(ItemType.DessertTable));
        }

        if (info.ItemType == ItemType.CoffeeTable && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockCoffeeTable(GetUnlockedItemCount(ItemType.CoffeeTable));
        }

        if (info.ItemType == ItemType.DrinksTable && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockDrinksTable(GetUnlockedItemCount(ItemType.DrinksTable));
        }

        if (info.ItemType == ItemType.Plant && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockPlant(GetUnlockedItemCount(ItemType.Plant));
        }

        if (info.ItemType == ItemType.Balcony && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockBalcony(GetUnlockedItemCount(ItemType.Balcony));
        }

        if (info.ItemType == ItemType.Carpet && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockCarpet(GetUnlockedItemCount(ItemType.Carpet));
        }

        if (info.ItemType == ItemType.PowerBank && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockPowerBank(GetUnlockedItemCount(ItemType.PowerBank));
        }

        if (info.ItemType == ItemType.NoticeBoard && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockNoticeBoard(GetUnlockedItemCount(ItemType.NoticeBoard));
        }

        if (info.ItemType == ItemType.Door && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockDoor(GetUnlockedItemCount(ItemType.Door));
        }


        if (info.ItemType == ItemType.Wall && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockWall(GetUnlockedItemCount(ItemType.Wall));
        }

        if (info.ItemType == ItemType.Floor && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockFloor(GetUnlockedItemCount(ItemType.Floor));
        }

        if (info.ItemType == ItemType.PickUpCounter && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockPickUpCounter(GetUnlockedItemCount(ItemType.PickUpCounter));
        }

        if (info.ItemType == ItemType.Refrigerator && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockRefrigerator(GetUnlockedItemCount(ItemType.Refrigerator));
        }

        if (info.ItemType == ItemType.Window1 && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockWindow1(GetUnlockedItemCount(ItemType.Window1));
        }

        if (info.ItemType == ItemType.Window2 && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockWindow2(GetUnlockedItemCount(ItemType.Window2));
        }

        if (info.ItemType == ItemType.Window3 && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockWindow3(GetUnlockedItemCount(ItemType.Window3));
        }

        if (info.ItemType == ItemType.Window4 && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockWindow4(GetUnlockedItemCount(ItemType.Window4));
        }

        if (info.ItemType == ItemType.KitchenWall && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockKitchenWall(GetUnlockedItemCount(ItemType.KitchenWall));
        }

        if (info.ItemType == ItemType.KitchenFloor && setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockKitchenFloor(GetUnlockedItemCount(ItemType.KitchenFloor));
        }

        //任务解锁进度
        if (info.ItemType == ItemType.Dish)
        {
            // Task progress is reported regardless of setStatAchievement. Dishes report the
            // unlocked dish count; balconies report their item ID.
            this.GetModel<TaskModel>().TaskProgress(TaskType.UnlockDish, GetUnlockedDishCount());
        }

        if (info.ItemType == ItemType.Balcony)
        {
            this.GetModel<TaskModel>().TaskProgress(TaskType.UnlockItem, info.ID);
        }
    }


    /// <summary>
    /// 解锁隐藏菜，获得加售等分数
    /// </summary>
    public void UnlockHideItem(int id)
    {
        // The config gives the classification, which picks the category dictionary to index. A
        // Type that matches none of the branches leaves info null.
        var config = ConfigLoader.GetConfig<ItemConfig>(id);
        ItemInfo info = null;
        if (config.Type == (int)Classification.Recipe)
        {
            info = DishInfos[id];
            // The dish stat is reported before the flag is set below. UnlockItemInfo then reports
            // again, with a count that includes this dish.
            this.GetModel<SteamAchievementModel>().UnlockDish(GetUnlockedDishCount());
        }

        if (config.Type == (int)Classification.KitchenOther)
        {
            info = KitchenOtherInfos[id];
        }

        if (config.Type == (int)Classification.FrontYard)
        {
            info = FrontInfos[id];
        }

        if (config.Type == (int)Classification.FrontYardOther)
        {
            info = FrontOtherInfos[id];
        }

        if (config.Type == (int)Classification.RestaurantTable)
        {
            info = TableInfos[id];
            // Slot types are unlocked on every slot index, and their Score is added once per slot.
            // Example: a TableCount of 3 and a Score of 10 adds 30.
            for (int i = 0,n= GameManager.Instance.TableCount; i < n; i++)
            {
                UnlockTable(info, i);
                this.GetModel<GameModel>().Score.Value += info.Score;
            }
        }

        if (config.Type == (int)Classification.KitchenPot)
        {
            info = KitchenOperationInfos[id];
            for (int i = 0,n= GameManager.Instance.OperationCount; i < n; i++)
            {
                UnlockKitchenOperation(info, i);
                this.GetModel<GameModel>().Score.Value += info.Score;
            }
        }

        if (config.Type == (int)Classification.Seat)
        {
            info = SeatsInfos[id];
            for (int i = 0,n= GameManager.Instance.TableCount; i < n; i++)
            {
                UnlockSeat(info.ID, i);
                this.GetModel<GameModel>().Score.Value += info.Score;
            }
        }

        // The global flag is set and saved for every classification, including the per-slot ones
        // handled above.
        UnlockItemInfo(info);
        SaveItemInfo();

        // Per-slot types already added their score above and are not placed through ItemUsingDic.
        // All other items add their Score once and become the in-use item of their type.
        if (config.Type != (int)Classification.RestaurantTable &&
            config.Type != (int)Classification.Seat &&
            config.Type != (int)Classification.KitchenPot)
        {
            this.GetModel<GameModel>().Score.Value += info.Score;
            if (config.ItemType == (int)ItemType.GoldenPot)
            {
                // A GoldenPot adds three times its Score on top, four times in all. A Score of 10
                // adds 40.
                this.GetModel<GameModel>().Score.Value += info.Score * 3;
            }

            SetItemUsing(info);
        }
    }


    /// <summary>
    /// 解锁菜品条件是否已经完成
    /// </summary>
    private bool IsDishConditionComplete(ItemInfo info)
    {
        // An item without UnlockDishes has no condition and passes.
        bool ret = true;
        if (info.UnlockDishes != null)
        {
            foreach (var dish in info.UnlockDishes)
            {
                // Each entry is a pair: a dish ID and how many of that dish must have been made.
                // Example: [3, 10] with 7 made fails, and the first unmet pair stops the loop.
                var dishId = dish[0];
                var value = dish[1];
                //条件不满足
                if (GetMadeDishCount(dishId) < value)
                {
                    ret = false;
                    break;
                }
            }
        }

        return ret;
    }


    /// <summary>
    /// 菜单是否已解锁
    /// </summary>
    public bool IsDishUnlock(int id)
    {
        // An ID missing from DishInfos leaves info null, which the pattern treats as locked.
        DishInfos.TryGetValue(id, out var info);
        return info is { IsUnlocked: true };
    }

    /// <summary>
    /// 获得已经解锁的菜数量
    /// </summary>
    /// <returns></returns>
    public int GetUnlockedDishCount() =>
        DishInfos.Values.Count(info => info.IsUnlocked);
    
    /// <summary>
    /// 获得已解锁菜品的顾客列表
    /// </summary>
    /// <returns></returns>
    public List<int> GetUnlockedDishCustomerIds()
    {
        // Stays null when no unlocked dish lists any customer, so callers get null rather than an
        // empty list. An ID listed by several dishes appears once per dish.
        List<int> customerIds = null;
        var dishInfos = DishInfos.Values.Where(info => info.IsUnlocked).Select(info=>info.ItemConfig).ToList();
        foreach (var item in dishInfos)
        {
            foreach (var id in Util.ParseStringToIntList(item.FishingCustomers))
            {
                customerIds ??= new List<int>();
                customerIds.Add(id);
            }
        }
        return customerIds;
    }

    /// <summary>
    /// 升级物品
    /// </summary>
    public bool TryUpgradeItem(ItemInfo itemInfo, int index = -1)
    {
        var upGrade = false;
        //维护或者判断家具和物品是否已达最高级
        if (itemInfo.IsMaxLevel)
        {
            // Max level is checked first for every type, the per-slot ones included.
            return false;
        }

        // Per-slot types also need index to name an existing slot. The default of -1 only suits
        // other types, because the dictionary indexer throws for a missing key.
        if (itemInfo.ItemType == ItemType.Table && UnlockTableInfos[index].IsMaxStar(itemInfo.ID))
        {
            return false;
        }

        if (itemInfo.ItemType == ItemType.Seat && UnlockSeatInfos[index].IsMaxStar(itemInfo.ID))
        {
            return false;
        }
        if (itemInfo.ItemType == ItemType.Operation && UnlockOperationInfos[index].IsMaxStar(itemInfo.ID))
        {
            return false;
        }

        //檢测星级效果的升级消耗有没有配置，这是昂贵的升级消耗
        var upgradeCost = GetUpgradeCostSpecial(itemInfo, index); 
        // Non-slot types get -1 from GetUpgradeCostSpecial. A slot cost of 0 or less also falls
        // back to the item's flat UpgradeCost.
        if (upgradeCost <= 0)
        {
            upgradeCost = itemInfo.UpgradeCost;
        }

        var gameModel = this.GetModel<GameModel>();
        if (gameModel.Money.Value >= upgradeCost)
        {
            // Money is taken only when the full cost is available, and it is taken before the
            // upgrade runs.
            gameModel.Money.Value -= upgradeCost;

            if (itemInfo.ItemType == ItemType.Table)
            {
                UpgradeTable(index, itemInfo.ID);
            }
            else if (itemInfo.ItemType == ItemType.Seat)
            {
                UpgradeSeat(index, itemInfo.ID);
            }
            else if (itemInfo.ItemType == ItemType.Operation)
            {
                UpgradeOperation(index, itemInfo.ID);
                // After an operation upgrade, task progress receives the highest star held by any
                // operation slot.
                this.GetModel<TaskModel>().TaskProgress(TaskType.OperatorStarUp, GetMaxOperationStar());
            }
            else
            {
                itemInfo.Upgrade(1);
                // Non-slot stars go to the saved record and are saved here. Slot upgrades save
                // their own dictionaries instead.
                _savedItemInfos[itemInfo.ID].Star = itemInfo.Star;
                SaveItemInfo();
                if (itemInfo.CurStarEffectConfig != null)
                {
                    this.GetModel<GameModel>().Score.Value += itemInfo.CurStarEffectConfig.UpRating;
                }

                // Only non-slot upgrades check the full-star achievement in this method.
                if (IsAllItemFullStar()) //单纯为满级家具添加的判断
                {
                    this.GetModel<SteamAchievementModel>().AllItemFullStar(1);
                }
            }

            upGrade = true;
        }

        return upGrade;
    }

    //获得指定等级的物品升级应付多少钱
    public int GetUpgradeCostSpecial(ItemInfo info, int index)
    {
        // Slot types read a per-slot cost, so index must name an existing slot of the matching
        // kind.
        if (info.ItemType == ItemType.Table)
        {
            return UnlockTableInfos[index].GetUpgradeCost(info.ID);
        }
        else if (info.ItemType == ItemType.Seat)
        {
            return UnlockSeatInfos[index].GetUpgradeCost(info.ID);
        }
        else if (info.ItemType == ItemType.Operation)
        {
            return UnlockOperationInfos[index].GetUpgradeCost(info.ID);
        }

        // -1 tells TryUpgradeItem to use the item's own UpgradeCost.
        return -1;
    }

    /// <summary>
    /// 解锁桌子
    /// </summary>
    /// <param name="item"></param>
    /// <param name="tableIndex"></param>
    public void UnlockTable(ItemInfo item, int tableIndex, bool setStatAchievement = true, bool setUse = true)
    {
        // A new slot index starts with this item as both its only unlocked item and its used item.
        // It raises UnlockTableCount and gets the first seat item on the same index.
        if (!UnlockTableInfos.ContainsKey(tableIndex))
        {
            UnlockTableInfos.Add(tableIndex,
                new UnlockTableInfo(tableIndex, new List<int>() { item.ID }, item.ID));
            UnlockTableCount.Value++;

            UnlockSeat(SeatsInfos.First().Key, tableIndex, setStatAchievement);
        }

        // This runs for both new and existing slots, and setUse is passed on to the slot's
        // UnlockItem.
        UnlockTableInfos[tableIndex].UnlockItem(item.ItemConfig.ID, setUse);
        _storage.Save("UnlockTableInfos", UnlockTableInfos);
        // The scene is refreshed after the slot state is saved.
        GameManager.Instance.SetTables(true);
        
        if (setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockTable(GetUnlockedTableCount());
        }

        // Task progress receives the slot count, not the number of table items unlocked.
        this.GetModel<TaskModel>().TaskProgress(TaskType.AddTable, GetUnlockedTableCount());
    }


    /// <summary>
    /// 获取已经解锁的桌子数量
    /// </summary>
    /// <returns></returns>
    public int GetUnlockedTableCount()
    {
        // Counts slots, so unlocking another table item on an existing slot does not change the
        // result.
        return UnlockTableInfos.Count;
    }

    /// <summary>
    /// 升级桌子
    /// </summary>
    /// <param name="index"></param>
    /// <param name="id"></param>
    private void UpgradeTable(int index, int id)
    {
        // A missing slot index is ignored without error.
        if (UnlockTableInfos.TryGetValue(index, out UnlockTableInfo info))
        {
            info.UpgradeItem(id);
            _storage.Save("UnlockTableInfos", UnlockTableInfos);
            // The effect config is read after upgrading, so its UpRating is the one for the star
            // just reached.
            var effectConfig = info.GetCurEffectConfig(id);
            if (effectConfig != null)
            {
                this.GetModel<GameModel>().Score.Value += effectConfig.UpRating;
            }

            // Passes the item ID, not a count.
            this.GetModel<TaskModel>().TaskProgress(TaskType.UpgradeAllTable, id);
            
        }
    }

    /// <summary>
    /// 解锁椅子
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="tableIndex"></param>
    public void UnlockSeat(int itemId, int tableIndex, bool setStatAchievement = true, bool setUse = true)
    {
        // Seat slots use the table indexes. Unlike UnlockTable, no count property is raised here.
        if (!UnlockSeatInfos.ContainsKey(tableIndex))
        {
            UnlockSeatInfos.Add(tableIndex,
                new UnlockSeatInfo(tableIndex, new List<int>() { itemId }, itemId));
        }

        UnlockSeatInfos[tableIndex].UnlockItem(itemId, setUse);
        _storage.Save("UnlockSeatInfos", UnlockSeatInfos);
        // Only the seats of this slot are refreshed.
        GameManager.Instance.SetSeats(tableIndex);
        if (setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockSeat(GetUnlockedSeatCount());
        }
    }


    /// <summary>
    /// 获取已经解锁的椅子数量
    /// </summary>
    /// <returns></returns>
    public int GetUnlockedSeatCount()
    {
        return UnlockSeatInfos.Count;
    }

    /// <summary>
    /// 升级椅子
    /// </summary>
    /// <param name="index"></param>
    /// <param name="id"></param>
    private void UpgradeSeat(int index, int id)
    {
        if (UnlockSeatInfos.TryGetValue(index, out UnlockSeatInfo info))
        {
            info.UpgradeItem(id);
            _storage.Save("UnlockSeatInfos", UnlockSeatInfos);
            var effectConfig = info.GetCurEffectConfig(id);
            if (effectConfig != null)
            {
                this.GetModel<GameModel>().Score.Value += effectConfig.UpRating;
            }
        }
    }

    /// <summary>
    /// 是否解锁桌子上的物品，用于商店界面
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public bool IsTableItemUnlocked(int tableIndex, int itemId)
    {
        bool ret = false;
        if (UnlockTableInfos.TryGetValue(tableIndex, out UnlockTableInfo info))
        {
            // A null ItemIds list reads as not unlocked.
            ret = info.ItemIds != null && info.ItemIds.Contains(itemId);
        }

        return ret;
    }

    /// <summary>
    /// 是否解锁椅子，用于商店界面
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public bool IsSeatItemUnlocked(int tableIndex, int itemId)
    {
        bool ret = false;
        if (UnlockSeatInfos.TryGetValue(tableIndex, out UnlockSeatInfo info))
        {
            ret = info.ItemIds != null && info.ItemIds.Contains(itemId);
        }

        return ret;
    }

    /// <summary>
    /// 是否使用桌子上的物品，用于商店界面
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public bool IsTableItemUsed(int tableIndex, int itemId)
    {
        bool ret = false;
        if (UnlockTableInfos.TryGetValue(tableIndex, out UnlockTableInfo info))
        {
            // Compares only with the slot's single used item; a missing slot reads as false.
            ret = info.UsedItemId == itemId;
        }

        return ret;
    }

    /// <summary>
    /// 设置桌子上的物品为当前使用的
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <param name="itemId"></param>
    public void SetTableUse(int tableIndex, int itemId)
    {
        if (UnlockTableInfos.TryGetValue(tableIndex, out UnlockTableInfo info))
        {
            info.SetUseItem(itemId);
            _storage.Save("UnlockTableInfos", UnlockTableInfos);
            GameManager.Instance.SetTables(true);
        }
    }

    /// <summary>
    /// 设置椅子上的物品为当前使用的
    /// </summary>
    /// <param name="seatIndex"></param>
    /// <param name="itemId"></param>
    public void SetSeatUse(int seatIndex, int itemId)
    {
        if (UnlockSeatInfos.TryGetValue(seatIndex, out UnlockSeatInfo info))
        {
            info.SetUseItem(itemId);
            _storage.Save("UnlockSeatInfos", UnlockSeatInfos);
            // Seat changes redraw through SetTables(true), the same refresh the table setter uses.
            GameManager.Instance.SetTables(true);
        }
    }

    /// <summary>
    /// 设置操作台上的物品为当前使用的
    /// </summary>
    /// <param name="operationIndex"></param>
    /// <param name="itemId"></param>
    public void SetOperationUse(int operationIndex, int itemId)
    {
        if (UnlockOperationInfos.TryGetValue(operationIndex, out UnlockOperationInfo info))
        {
            info.SetUseItem(itemId);
            _storage.Save("UnlockOperationInfos", UnlockOperationInfos);
            // Operation changes refresh through SetOperations, not SetTables.
            GameManager.Instance.SetOperations();
        }
    }

    /// <summary>
    /// 是否使用椅子，用于商店界面
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public bool IsSeatItemUsed(int tableIndex, int itemId)
    {
        bool ret = false;
        if (UnlockSeatInfos.TryGetValue(tableIndex, out UnlockSeatInfo info))
        {
            ret = info.UsedItemId == itemId;
        }

        return ret;
    }

    public bool IsItemUsed(ItemType type, int itemId)
    {
        bool ret = false;
        // A type with no entry in ItemUsingDic means nothing of that type is in use.
        if (ItemUsingDic.TryGetValue(type, out var id))
        {
            ret = id == itemId;
        }

        return ret;
    }

    /// <summary>
    /// 设置当前使用的物品(不是桌子上的物品)
    /// </summary>
    /// <param name="info"></param>
    public void SetItemUsing(ItemInfo info)
    {
        // Keyed by ItemType, so setting one item replaces whichever item of its type was in use
        // before. Storage and the scene are updated right away.
        ItemUsingDic[info.ItemType] = info.ID;
        _storage.Save("ItemUsingDic", ItemUsingDic);
        GameManager.Instance.SetPlaceable(info.ItemType);
    }


    /// <summary>
    /// 获取指定类型物品当前正在使用的物品详细信息
    /// </summary>
    public ItemConfig GetUsingItemInfo(ItemType type)
    {
        // A missing type leaves id at 0, and any id of 0 or below returns null.
        ItemUsingDic.TryGetValue(type, out var id);
        if (id > 0)
        {
            return ConfigLoader.GetConfig<ItemConfig>(id);
        }

        return null;
    }

    /// <summary>
    /// 判断物品是否已解锁
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public bool IsItemUnlocked(int itemId)
    {
        // Reads the saved record directly. An ID with no record reads as locked.
        return _savedItemInfos.TryGetValue(itemId, out var info) && info.IsUnlocked;
    }

    /// <summary>
    /// 解锁厨房操作台
    /// </summary>
    /// <param name="item"></param>
    /// <param name="index"></param>
    public void UnlockKitchenOperation(ItemInfo item, int index, bool setStatAchievement = true, bool setUse = true)
    {
        // Mirrors UnlockTable for kitchen operation slots: a new index starts with this item and
        // raises UnlockOperationCount. It adds no seat and triggers no GameManager refresh.
        if (!UnlockOperationInfos.ContainsKey(index))
        {
            UnlockOperationInfos.Add(index,
                new UnlockOperationInfo(index, new List<int>() { item.ID }, item.ID));
            UnlockOperationCount.Value++;
        }

        UnlockOperationInfos[index].UnlockItem(item.ID, setUse);
        _storage.Save("UnlockOperationInfos", UnlockOperationInfos);
        if (setStatAchievement)
        {
            this.GetModel<SteamAchievementModel>().UnlockOperation(GetUnlockedOperationCount());
        }

        // Task progress receives the operation slot count.
        this.GetModel<TaskModel>().TaskProgress(TaskType.AddOperator, GetUnlockedOperationCount());
    }

    /// <summary>
    /// 获取已经解锁的厨房操作台数量
    /// </summary>
    /// <returns></returns>
    public int GetUnlockedOperationCount()
    {
        return UnlockOperationInfos.Count;
    }

    /// <summary>
    /// 已解锁的厨房操作台的最高星级
    /// </summary>
    /// <returns></returns>
    public int GetMaxOperationStar()
    {
        // Scans every star entry of every operation slot. The result is 0 when there are no slots.
        var maxStar = 0;
        foreach (var info in UnlockOperationInfos)
        {
            foreach (var itemStar in info.Value.UsedItemStarDic)
            {
                maxStar = Mathf.Max(maxStar, itemStar.Value);
            }
        }

        return maxStar;
    }

    /// <summary>
    /// 升级厨房操作台
    /// </summary>
    /// <param name="index"></param>
    /// <param name="id"></param>
    private void UpgradeOperation(int index, int id)
    {
        if (UnlockOperationInfos.TryGetValue(index, out var info))
        {
            info.UpgradeItem(id);
            _storage.Save("UnlockOperationInfos", UnlockOperationInfos);
            var effectConfig = info.GetCurEffectConfig(id);
            if (effectConfig != null)
            {
                this.GetModel<GameModel>().Score.Value += effectConfig.UpRating;
            }
            
            // Like UpgradeTable, passes the item ID rather than a count.
            this.GetModel<TaskModel>().TaskProgress(TaskType.UpgradeAllOperator, id);

        }
    }

    /// <summary>
    /// 是否解锁厨房操作台上的物品，用于商店界面
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public bool IsOperationItemUnlocked(int tableIndex, int itemId)
    {
        bool ret = false;
        if (UnlockOperationInfos.TryGetValue(tableIndex, out UnlockOperationInfo info))
        {
            // A null ItemIds list or a missing slot reads as not unlocked.
            ret = info.ItemIds != null && info.ItemIds.Contains(itemId);
        }

        return ret;
    }


    /// <summary>
    /// 是否使用厨房操作台上的物品，用于商店界面
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public bool IsOperationItemUsed(int tableIndex, int itemId)
    {
        bool ret = false;
        if (UnlockOperationInfos.TryGetValue(tableIndex, out UnlockOperationInfo info))
        {
            ret = info.UsedItemId == itemId;
        }

        return ret;
    }

    /// <summary>
    /// 计算每分钟可获得的小费
    /// </summary>
    /// <returns></returns>
    public int CalculateTip()
    {
        int tip = 0;

        // Sums TipPerMinute over every unlocked item in all categories.
        foreach (var itemInfo in _itemInfos)
        {
            if (itemInfo.Value.IsUnlocked)
            {
                tip += itemInfo.Value.TipPerMinute;
            }
        }

        return tip;
    }

    public int CalculateMaxTip()
    {
        int tip = 0;

        // Only unlocked cash registers in FrontInfos add their MaxTip.
        foreach (var itemInfo in FrontInfos)
        {
            if (itemInfo.Value.IsUnlocked && itemInfo.Value.ItemType == ItemType.CashRegister)
            {
                tip += itemInfo.Value.MaxTip;
            }
        }

        return tip;
    }

    /// <summary>
    /// 减少了顾客出现等待时间
    /// </summary>
    public int CalculateDescCustomerSpawnTime()
    {
        int tip = 0;

        // Sums DecCustomerShowTime over unlocked front-yard items only.
        foreach (var itemInfo in FrontInfos)
        {
            if (itemInfo.Value.IsUnlocked)
            {
                tip += itemInfo.Value.DecCustomerShowTime;
            }
        }

        return tip;
    }


    /// <summary>
    /// 增加了顾客等待吃饭时间
    /// </summary>
    public int CalculateUpCustomerWaitTime()
    {
        int tip = 0;

        // Sums UpCustomerWaitTime over unlocked front-yard items only.
        foreach (var itemInfo in FrontInfos)
        {
            if (itemInfo.Value.IsUnlocked)
            {
                tip += itemInfo.Value.UpCustomerWaitTime;
            }
        }

        return tip;
    }


    /// <summary>
    /// 根据条件对应的物品类型和目前已经解锁的要求
    /// </summary>
    /// <param name="type"></param>
    /// <param name="conditionValue"></param>
    /// <returns></returns>
    public bool IsItemUnlockByType(ItemType type, int conditionValue = 0)
    {
        // conditionValue is used only for tables, where it is a minimum slot count: 2 slots with a
        // conditionValue of 3 gives false. Types without a case return false.
        switch (type)
        {
            case ItemType.Table:
                return (int)UnlockTableCount >= conditionValue;
            case ItemType.CashRegister:
                // Returns true as soon as any FrontInfos item is unlocked; ItemType is not checked
                // in this loop.
                foreach (var itemInfo in FrontInfos)
                {
                    if (itemInfo.Value.IsUnlocked)
                    {
                        return true;
                    }
                }

                break;
            case ItemType.Operation:
                // Any unlocked operation item in the catalog counts.
                foreach (var itemInfo in KitchenOperationInfos)
                {
                    if (itemInfo.Value.IsUnlocked)
                    {
                        return true;
                    }
                }

                break;
        }

        return false;
    }


    /// <summary>
    /// 获取桌子上指定物品的星级
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public int GetTableStar(int tableIndex, int itemId)
    {
        var star = 0;
        if (UnlockTableInfos.TryGetValue(tableIndex, out UnlockTableInfo info))
        {
            // TryGetValue writes 0 into star when the slot has no entry for the item.
            info.UsedItemStarDic.TryGetValue(itemId, out star);
        }

        return star;
    }

    /// <summary>
    /// 是否全部桌子都升级到XX级
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="starNum"></param>
    /// <param name="operatorNum"></param>
    /// <returns></returns>
    public bool IsCurrentAllTableUpgradeTo(int itemId ,int starNum, int operatorNum)
    {
        return GetAllBaseItemUpgradeTo(UnlockTableInfos,itemId, starNum,operatorNum);
    }
    
    /// <summary>
    /// 是否全部厨房操作台都升级到XX级
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="starNum"></param>
    /// <param name="operatorNum"></param>
    /// <returns></returns>
    public bool IsCurrentAllOperatorUpgradeTo(int itemId, int starNum, int operatorNum)
    {
        return GetAllBaseItemUpgradeTo(UnlockOperationInfos,itemId, starNum,operatorNum);
    }
    
    private bool GetAllBaseItemUpgradeTo<T>(Dictionary<int, T> infos,int itemId, int starNum, int operatorNum) where T:BaseUnlockInfo
    {
        // Counts each slot whose entry for itemId has reached starNum. Example: stars of 3, 5 and
        // 2 with a starNum of 3 count 2, so an operatorNum of 2 returns true and 3 returns false.
        var count = 0;
        foreach (var info in infos)
        {
            foreach (var star in info.Value.UsedItemStarDic)
            {
                if (star.Key == itemId && star.Value >= starNum)
                {
                    count++;
                }
            }
        }

        return count >= operatorNum;
    }
    
    public int GetAllTableStarCount(int itemId, int starNum)
    {
        // Same count as GetAllBaseItemUpgradeTo, without the threshold.
        return GetAllBaseItemStarCount(UnlockTableInfos, itemId,starNum);
    }
    
    public int GetAllOperatorStarCount(int itemId, int starNum)
    {
        return GetAllBaseItemStarCount(UnlockOperationInfos, itemId, starNum);
    }
    
    private int GetAllBaseItemStarCount<T>(Dictionary<int, T> infos,int itemId, int starNum) where T:BaseUnlockInfo
    {
        var count = 0;
        foreach (var info in infos)
        {
            foreach (var star in info.Value.UsedItemStarDic)
            {
                if (star.Key == itemId && star.Value >= starNum)
                {
                    count++;
                }
            }
        }

        return count;
    }
    /// <summary>
    /// 获取座位上指定物品的星级
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public int GetSeatStar(int tableIndex, int itemId)
    {
        var star = 0;
        if (UnlockSeatInfos.TryGetValue(tableIndex, out UnlockSeatInfo info))
        {
            info.UsedItemStarDic.TryGetValue(itemId, out star);
        }

        return star;
    }

    /// <summary>
    /// 获取厨房桌子上指定物品的星级
    /// </summary>
    /// <param name="operationIndex"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public int GetOperationStar(int operationIndex, int itemId)
    {
        var star = 0;
        if (UnlockOperationInfos.TryGetValue(operationIndex, out UnlockOperationInfo info))
        {
            info.UsedItemStarDic.TryGetValue(itemId, out star);
        }

        return star;
    }

    /// <summary>
    /// 获取总分数
    /// </summary>
    /// <returns></returns>
    public int GetTotalScore()
    {
        // Dishes, kitchen-other and both front-yard sets count their unlocked items whose DLC is
        // owned. Tables, seats and operations are counted through their slots' GetAllScore instead
        // of through their catalogs.
        int score = GetItemsScore(DishInfos);
        score += GetItemsScore(KitchenOtherInfos);
        score += GetItemsScore(FrontInfos);
        score += GetItemsScore(FrontOtherInfos);


        foreach (var item in UnlockTableInfos)
        {
            score += item.Value.GetAllScore();
        }

        foreach (var item in UnlockSeatInfos)
        {
            score += item.Value.GetAllScore();
        }

        foreach (var item in UnlockOperationInfos)
        {
            score += item.Value.GetAllScore();
        }

        return score;
    }


    private int GetItemsScore(Dictionary<int, ItemInfo> infos)
    {
        int score = 0; 
        foreach (var item in infos)
        {
            // DLC items count only while the DLC is installed.
            if (item.Value.IsUnlocked && HadDlc(item.Value.ItemConfig))
            {
                score += item.Value.Score;
            }
        }

        return score;
    }

    /// <summary>
    /// 是否拥有dlc
    /// </summary>
    /// <param name="config"></param>
    /// <returns>true拥有，false没有拥有</returns>
    public bool HadDlc(ItemConfig config)
    {
        // The first theme marked IsDlc is taken as the DLC theme. Items of any other theme always
        // pass; items of that theme pass only when SteamManager reports the DLC installed.
        var dlcThemeConfig = ConfigLoader.GetConfigsList<ThemeConfig>().Find(x => x.IsDlc);
        int dlcThemeID = dlcThemeConfig.ID;
        return (config.ThemeType == dlcThemeID && SteamManager.IsDlcInstalled()) || config.ThemeType != dlcThemeID;
    }
    
    private int GetSpecialItemsScore(Dictionary<int, BaseUnlockInfo> infos)
    {
        int score = 0;
        // Sums GetAllScore over a slot dictionary typed by the base class.
        foreach (var item in infos)
        {
            score += item.Value.GetAllScore();
        }

        return score;
    }


    /// <summary>
    /// Counts across all categories, matching on ItemType.
    /// </summary>
    public int GetUnlockedItemCount(ItemType type) => _itemInfos.Values.Count(info => info.IsUnlocked && info.ItemType == type);


    public bool HasUnlockedHideItem()
    {
        // Returns true on the first unlocked item whose HideType is SpecialHide or HideScoreOver.
        foreach (var itemInfo in _itemInfos)
        {
            if (itemInfo.Value.IsUnlocked)
            {
                var hideType = itemInfo.Value.ItemConfig.HideType;
                if (hideType == (int)HideType.SpecialHide || hideType == (int)HideType.HideScoreOver)
                {
                    return true;
                }
            }
        }

        return false;
    }
}

/*
 * Grants Steam achievements by comparing progress values against threshold configs, which are
 * loaded once from ConfigLoader and cached. On init a coroutine reads unlock counts, mini-game
 * records, fishing level and theme count from other models. It passes each value through a
 * per-type wrapper, and some wrappers first subtract a fixed offset. The wrappers feed the shared
 * comparison routine, which marks every qualifying config for the current demo flag. After a call
 * that matched at least one config, the coroutine waits one frame before the next, so a save with
 * many achievements does not issue all of its Steam writes in a single frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using QFramework;

public class SteamAchievementModel : AbstractModel
{
    /// <summary>
    /// Backing cache for _configs; stays null until the first read so ConfigLoader is consulted
    /// only once per model instance.
    /// </summary>
    private List<SteamAchievementConfig> configs;
    private List<SteamAchievementConfig> _configs
    {
        get
        {
            if (configs == null)
            {
                // Unlike the task list, no demo filtering happens here; every SetAchievement
                // overload filters by IsDemo itself, except the type-only overload.
                configs = ConfigLoader.GetConfigsList<SteamAchievementConfig>();
            }
            return configs;
        }
    }

    protected override void OnInit()
    {
        // The coroutine is hosted on GameManager.Instance, so it needs that object to exist at
        // init time and keeps running only while that object's coroutines do.
        GameManager.Instance.StartCoroutine(SetAllAchievement());
    }

    /// <summary>
    /// Replays all saved progress into Steam at startup, so achievements earned offline or before
    /// Steam came up are granted once the model initialises with Steam available.
    /// </summary>
    IEnumerator SetAllAchievement()
    {
        //全菜单解锁
        ItemModel itemModel = this.GetModel<ItemModel>();
        GameModel gameModel = this.GetModel<GameModel>();
        // The same pattern repeats below: a true result means a matching config was marked, and
        // the yield defers the rest of the checks to the next frame.
        if (UnlockDish(itemModel.GetUnlockedDishCount()))
        {
            yield return null;
        }
        if (UnlockTable(itemModel.GetUnlockedTableCount()))
        {
            yield return null;
        }

        if (UnlockSeat(itemModel.GetUnlockedSeatCount()))
        {
            yield return null;
        }

        if (UnlockOperation(itemModel.GetUnlockedOperationCount()))
        {
            yield return null;
        }

        if (UnlockCashier(itemModel.GetUnlockedItemCount(ItemType.CashRegister)))
        {
            yield return null;
        }

        if (UnlockDessertTable(itemModel.GetUnlockedItemCount(ItemType.DessertTable)))
        {
            yield return null;
        }

        if (UnlockCoffeeTable(itemModel.GetUnlockedItemCount(ItemType.CoffeeTable)))
        {
            yield return null;
        }

        if (UnlockDrinksTable(itemModel.GetUnlockedItemCount(ItemType.DrinksTable)))
        {
            yield return null;
        }

        if (UnlockPlant(itemModel.GetUnlockedItemCount(ItemType.Plant)))
        {
            yield return null;
        }

        if (UnlockBalcony(itemModel.GetUnlockedItemCount(ItemType.Balcony)))
        {
            yield return null;
        }

        if (UnlockCarpet(itemModel.GetUnlockedItemCount(ItemType.Carpet)))
        {
            yield return null;
        }

        if (UnlockPowerBank(itemModel.GetUnlockedItemCount(ItemType.PowerBank)))
        {
            yield return null;
        }

        if (UnlockNoticeBoard(itemModel.GetUnlockedItemCount(ItemType.NoticeBoard)))
        {
            yield return null;
        }

        if (UnlockDoor(itemModel.GetUnlockedItemCount(ItemType.Door)))
        {
            yield return null;
        }

        if (UnlockWall(itemModel.GetUnlockedItemCount(ItemType.Wall)))
        {
            yield return null;
        }

        if (UnlockFloor(itemModel.GetUnlockedItemCount(ItemType.Floor)))
        {
            yield return null;
        }

        // Theme, mini-game, fishing and other models are fetched lazily just before their first
        // check rather than together at the top.
        ThemeModel themeModel = this.GetModel<ThemeModel>();
        if (UnlockTheme(themeModel.GetUnlockedThemeCount()))
        {
            yield return null;
        }

        if (LittleGame21SeriesWins(gameModel.Max21Num.Value))
        {
            yield return null;
        }

        if (LittleGamePizzaScore(gameModel.HighestPizzaScore.Value))
        {
            yield return null;
        }


        if (UnlockPickUpCounter(itemModel.GetUnlockedItemCount(ItemType.PickUpCounter)))
        {
            yield return null;
        }

        if (UnlockRefrigerator(itemModel.GetUnlockedItemCount(ItemType.Refrigerator)))
        {
            yield return null;
        }

        if (GameTetrisGetPoint(gameModel.MaxTetrisScore.Value))
        {
            yield return null;
        }

        if (GamePokerStar(gameModel.MaxPokerStar.Value))
        {
            yield return null;
        }

        ScrewPuzzleModel screwPuzzleModel = this.GetModel<ScrewPuzzleModel>();
        if (GameScrewGetPoint(screwPuzzleModel.MaxScrewScore.Value))
        {
            yield return null;
        }

        SheepMatchModel sheepMatchModel = this.GetModel<SheepMatchModel>();
        if (GameSheepGetPoint(sheepMatchModel.MaxSheepScore.Value))
        {
            yield return null;
        }

        FishingModel fishingModel = this.GetModel<FishingModel>();
        if (FishingLevel(fishingModel.FishingLevel.Value))
        {
            yield return null;
        }

        // The && short-circuits, so AllItemFullStar is only evaluated, with a fixed value of 1,
        // once ItemModel reports every item at full star.
        if (itemModel.IsAllItemFullStar() && AllItemFullStar(1))
        {
            yield return null;
        }

        if (UnlockWindow1(itemModel.GetUnlockedItemCount(ItemType.Window1)))
        {
            yield return null;
        }

        if (UnlockWindow2(itemModel.GetUnlockedItemCount(ItemType.Window2)))
        {
            yield return null;
        }

        if (UnlockWindow3(itemModel.GetUnlockedItemCount(ItemType.Window3)))
        {
            yield return null;
        }

        if (UnlockWindow4(itemModel.GetUnlockedItemCount(ItemType.Window4)))
        {
            yield return null;
        }

        if (UnlockKitchenWall(itemModel.GetUnlockedItemCount(ItemType.KitchenWall)))
        {
            yield return null;
        }

        if (UnlockKitchenFloor(itemModel.GetUnlockedItemCount(ItemType.KitchenFloor)))
        {
            yield return null;
        }

        FruitModel fruitModel = this.GetModel<FruitModel>();
        if (GameFruitGetPoint(fruitModel.MaxFruitScore.Value))
        {
            yield return null;
        }

        // Last check in the sequence; the coroutine ends after it with no further waiting.
        if (GameTigerMinesPass(gameModel.MaxTigerMinesPass.Value))
        {
            yield return null;
        }

    }


    /// <summary>
    /// Dish count is lowered by one before comparison, so 4 unlocked dishes are tested as 3 against
    /// the configured thresholds.
    /// </summary>
    public bool UnlockDish(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockDish, count - 1);
    }

    /// <summary>
    /// Table count is lowered by two: with 5 unlocked tables the value 3 is compared, so configs
    /// with Value 1 and 3 match and one with 5 does not.
    /// </summary>
    public bool UnlockTable(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockTable, count - 2);
    }

    public bool UnlockSeat(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockSeat, count - 2);
    }

    public bool UnlockOperation(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockOperation, count - 1);
    }

    public bool UnlockCashier(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockCashier, count - 1);
    }

    /// <summary>
    /// No offset here: the raw unlocked count is compared directly against the thresholds.
    /// </summary>
    public bool UnlockDessertTable(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockDessertTable, count);
    }

    public bool UnlockCoffeeTable(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockCoffeeTable, count);
    }

    public bool UnlockDrinksTable(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockDrinksTable, count);
    }

    public bool UnlockPlant(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockPlant, count);
    }

    public bool UnlockBalcony(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockBalcony, count);
    }

    public bool UnlockCarpet(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockCarpet, count);
    }

    public bool UnlockPowerBank(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockPowerBank, count);
    }

    public bool UnlockNoticeBoard(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockNoticeBoard, count);
    }

    public bool UnlockDoor(int count)
    {
        // Door, wall, floor and theme counts all drop by one before comparison, like dishes and
        // operations.
        return SetAchievement(SteamAchievementType.UnlockDoor, count - 1);
    }

    public bool UnlockWall(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockWall, count - 1);
    }

    public bool UnlockFloor(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockFloor, count - 1);
    }

    public bool UnlockTheme(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockTheme, count - 1);
    }

    /// <summary>
    /// Passes the best series-win record straight through; several tiers at or below it are marked
    /// together.
    /// </summary>
    public bool LittleGame21SeriesWins(int count)
    {
        return SetAchievement(SteamAchievementType.LittleGame21SeriesWins, count);
    }

    public bool LittleGamePizzaScore(int count)
    {
        return SetAchievement(SteamAchievementType.LittleGamePizzaScore, count);
    }

    public bool UnlockPickUpCounter(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockPickUpCounter, count - 1);
    }

    public bool UnlockRefrigerator(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockRefrigerator, count);
    }

    public bool UnlockWindow1(int count)
    {
        // Only the first window type gets the minus-one offset; the other three window types below
        // pass their raw counts.
        return SetAchievement(SteamAchievementType.UnlockWindow1, count - 1);
    }

    public bool UnlockWindow2(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockWindow2, count);
    }

    public bool UnlockWindow3(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockWindow3, count);
    }

    public bool UnlockWindow4(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockWindow4, count);
    }

    public bool UnlockKitchenWall(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockKitchenWall, count - 1);
    }

    public bool UnlockKitchenFloor(int count)
    {
        return SetAchievement(SteamAchievementType.UnlockKitchenFloor, count - 1);
    }

    public bool GameFruitGetPoint(int count)
    {
        return SetAchievement(SteamAchievementType.GameFruitGetPoint, count);
    }

    /// <summary>
    /// Routed through the same comparison as the rest, but SetAchievement tests this type for an
    /// exact match rather than a minimum.
    /// </summary>
    public bool GameTigerMinesPass(int count)
    {
        return SetAchievement(SteamAchievementType.GameTigerMinesPass, count);
    }

    public bool GameTetrisGetPoint(int count)
    {
        return SetAchievement(SteamAchievementType.GameTetrisGetPoint, count);
    }

    public bool GamePokerStar(int count)
    {
        return SetAchievement(SteamAchievementType.GamePokerStar, count);
    }

    public bool GameScrewGetPoint(int count)
    {
        return SetAchievement(SteamAchievementType.GameScrewGetPoint, count);
    }

    public bool GameSheepGetPoint(int count)
    {
        return SetAchievement(SteamAchievementType.GameSheepGetPoint, count);
    }

    public bool AllItemFullStar(int count)
    {
        return SetAchievement(SteamAchievementType.AllItemFullStar, count);
    }


    public bool FishingLevel(int count)
    {
        return SetAchievement(SteamAchievementType.FishingLevel, count);
    }

    /// <summary>
    /// Scans every config; a config matches when its type equals type, its demo flag equals
    /// GameManager.Instance.IsDemo, and value reaches its threshold. Each match is marked, so value
    /// 7 against thresholds 1, 5 and 10 marks the first two. The result is true if anything
    /// matched, even when Steam is not initialised and nothing is written.
    /// </summary>
    private bool SetAchievement(SteamAchievementType type, int value)
    {
        bool isData = false;
        bool hasType = false;
        foreach (SteamAchievementConfig config in _configs)
        {
            // Value is parsed as an integer for every config in the list, not just those of the
            // requested type, so every config's Value must be numeric text for the loop to finish.
            int configValue = int.Parse(config.Value);
            hasType = value >= configValue;
            // For GameTigerMinesPass only an exact match counts: value 3 marks the config with
            // Value 3 but not one with Value 2.
            if (config.Type == SteamAchievementType.GameTigerMinesPass)
            {
                hasType = value == configValue;
            }
            if (config.Type == type && hasType && config.IsDemo == GameManager.Instance.IsDemo)
            {
                SetAchievement(config);
                // Not reset between iterations, so one match anywhere in the list makes the whole
                // call return true.
                isData = true;
            }
        }
        return isData;
    }

    /// <summary>
    /// Matches configs whose Value holds a list of integers, marking the first one of the right
    /// type and demo flag whose first two entries equal value1 and value2, then stopping.
    /// </summary>
    private void SetAchievement(SteamAchievementType type, int value1, int value2)
    {
        foreach (var config in _configs)
        {
            if (config.Type == type && config.IsDemo == GameManager.Instance.IsDemo)
            {
                var list = Util.ParseStringToIntList(config.Value);
                // Indexes the parsed list at 0 and 1, so a matching config's Value must hold at
                // least two numbers.
                if (list[0] == value1 && list[1] == value2)
                {
                    SetAchievement(config);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Marks the first config of the given type and ignores the demo flag and the threshold.
    /// </summary>
    private void SetAchievement(SteamAchievementType type)
    {
        foreach (SteamAchievementConfig config in _configs)
        {
            if (config.Type == type)
            {
                SetAchievement(config);
                return;
            }
        }
    }

    /// <summary>
    /// Collects all configs of one type in list order and hands them to the stat-based overload.
    /// </summary>
    private void SetStatAchievement(SteamAchievementType type)
    {
        SetStatAchievement(_configs.FindAll(x => x.Type == type));
    }
    private void SetAchievement(SteamAchievementConfig config)
    {
        SetAchievementHandle(config);
    }



    /// <summary>
    /// Single point that writes to Steam; every achievement path in this class ends here.
    /// </summary>
    private void SetAchievementHandle(SteamAchievementConfig config)
    {
        // Silently skips when the Steam API is not up; callers still see their own return values
        // unchanged.
        if (!SteamManager.Initialized)
            return;

        // Marks the achievement by its API name, then StoreStats submits the change to Steam.
        SteamUserStats.SetAchievement(config.APIName);
        SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Advances a Steam stat by one step toward the tier thresholds in configs, which must be
    /// non-empty because Last() throws on an empty list. The last config's Value is the cap, so the
    /// list is expected in ascending threshold order.
    /// </summary>
    private void SetStatAchievement(List<SteamAchievementConfig> configs)
    {
        if (!SteamManager.Initialized)
            return;

        // Cap on the stat: once the stored value reaches this number, no config passes the value <
        // maxCount test and the stat stops growing.
        int maxCount = int.Parse(configs.Last().Value);
        foreach (SteamAchievementConfig config in configs)
        {
            int value;
            SteamUserStats.GetStat(config.PchName, out value);
            int configValue = int.Parse(config.Value);
            // With thresholds 5 and 10 and a stored stat of 3, the first config passes, the stat
            // becomes 4 and the loop breaks; from 4 it becomes 5, hits the threshold exactly and
            // logs; from 10 nothing changes.
            if (value <= configValue && value < maxCount)
            {
                SteamUserStats.SetStat(config.PchName, ++value);
                SteamUserStats.StoreStats();
                // At most one increment per call: the loop breaks after writing when the new value
                // is short of the threshold, and returns after writing when it lands exactly on
                // it.
                if (value != configValue)
                    break;

                Debug.Log($"<color=yellow>获得成就</color>：id:{config.ID} 类型:{config.Type}");
                return;
            }
        }
    }
}

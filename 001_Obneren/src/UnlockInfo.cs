/*
 * Serializable unlock state for one placement slot: the item ids unlocked there, the item in use
 * and each unlocked item's star level. The base class combines that star map with the
 * StarEffectConfig group named by each item's ItemConfig to get current effect rows, upgrade costs
 * and summed bonuses, each starting from a config base value. The table, seat and operation
 * subclasses each add a single bonus sum: eat speed, tip and productivity. GetAllScore totals the
 * scores of listed items that pass ItemModel.HadDlc.
 */
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public abstract class BaseUnlockInfo
{
    public int Index;

    public List<int> ItemIds;

    public int UsedItemId;

    /// <summary>
    /// Item id to star level; an entry exists only after UnlockItem, so ItemIds passed to the
    /// constructor can hold ids with no entry.
    /// </summary>
    public Dictionary<int, int> UsedItemStarDic;

    protected BaseUnlockInfo(int index, List<int> itemIds, int usedItemId)
    {
        Index = index;
        ItemIds = itemIds;
        UsedItemId = usedItemId;
        UsedItemStarDic = new Dictionary<int, int>();
    }

    public virtual void UnlockItem(int itemId, bool setUse)
    {
        // Re-unlocking an item neither duplicates its id nor resets its star, since TryAdd keeps
        // an existing value.
        if (!ItemIds.Contains(itemId))
        {
            ItemIds.Add(itemId);
        }
        // Recreated when null, so a record whose map is missing can still be unlocked into.
        UsedItemStarDic ??= new Dictionary<int, int>();
        UsedItemStarDic.TryAdd(itemId, 0);
        if (setUse)
        {
            SetUseItem(itemId);
        }
    }

    public void SetUseItem(int itemId)
    {
        UsedItemId = itemId;
    }

    public void UpgradeItem(int itemId)
    {
        // Only items with an entry gain a star; nothing here stops at 5, which is what IsMaxStar
        // reports.
        if (UsedItemStarDic.ContainsKey(itemId))
        {
            UsedItemStarDic[itemId]++;
        }
    }

    public bool IsMaxStar(int itemId)
    {
        // An item without an entry counts as not at max.
        if (UsedItemStarDic.TryGetValue(itemId, out int star) && star >= 5)
        {
            return true;
        }
        return false;
    }

    public StarEffectConfig GetCurEffectConfig(int itemId)
    {
        int star;
        List<StarEffectConfig> starEffectConfigs = ConfigLoader.GetConfigsList<StarEffectConfig>().FindAll(c => c.GroupID == ConfigLoader.GetConfig<ItemConfig>(itemId).StarEffectID);
        if (UsedItemStarDic.TryGetValue(itemId, out star))
        {
            // Null when the item has no entry or its group has no row for its star.
            return starEffectConfigs.Find(c => c.Star == star);
        }
        else
        {
            return null;
        }
    }

    public int GetUpgradeCost(int itemId)
    {
        int star;
        // -1 means no next level: the item has no entry, or its group has no row for star + 1.
        int lastLevelCost = -1;
        List<StarEffectConfig> starEffectConfigs = ConfigLoader.GetConfigsList<StarEffectConfig>().FindAll(c => c.GroupID == ConfigLoader.GetConfig<ItemConfig>(itemId).StarEffectID);
        if (UsedItemStarDic.TryGetValue(itemId, out star))
        {
            StarEffectConfig nextEffectConfig = starEffectConfigs.Find(c => c.Star == star + 1);
            if (nextEffectConfig != null)
            {
                lastLevelCost = nextEffectConfig.Cost;
            }
        }
        return lastLevelCost;
    }

    /// <summary>
    /// Rows of the item's star effect group in config order, used by the bonus sums.
    /// </summary>
    protected List<StarEffectConfig> GetStarEffectConfigs(int itemId)
    {
        var itemConfig = ConfigLoader.GetConfig<ItemConfig>(itemId);
        return ConfigLoader.GetConfigsList<StarEffectConfig>()
            .FindAll(config => config.GroupID == itemConfig.StarEffectID);
    }

    public int GetScore(int itemId)
    {
        int originalScore = ConfigLoader.GetConfig<ItemConfig>(itemId).Score;
        if (UsedItemStarDic.ContainsKey(itemId))
        {
            // Adds UpRating of every row at or below the item's star: base 10 with rows 1 to 3
            // giving 2 each makes 16 at star 3.
            int addScore = GetStarEffectConfigs(itemId).Where(config => UsedItemStarDic[itemId] >= config.Star).Sum(config => config.UpRating);
            return originalScore + addScore;
        }
        else
        {
            return originalScore;
        }
    }

    public int GetAllScore()
    {
        int score = 0;
        foreach (int itemID in ItemIds)
        {
            // Listed items that fail the HadDlc check add nothing.
            if (GameManager.Instance.GetModel<ItemModel>().HadDlc(ConfigLoader.GetConfig<ItemConfig>(itemID)))
            {
                score += GetScore(itemID);
            }
        }
        return score;
    }

    public float GetDecOrderTimePercent(int itemId)
    {
        float orignalValue = ConfigLoader.GetConfig<ItemConfig>(UsedItemId).DecOrderTime;
        if (UsedItemStarDic.ContainsKey(itemId))
        {
            float addValue = GetStarEffectConfigs(itemId).Where(config => UsedItemStarDic[UsedItemId] >= config.Star).Sum(config => config.DecOrderTime);
            return orignalValue + addValue;
        }
        else
        {
            return orignalValue;
        }
    }

    /// <summary>
    /// If the item in use belongs to the removed theme, falls back to the first unlocked item of
    /// another theme in dictionary order; with none, the item in use stays.
    /// </summary>
    public void ResetUsedItemAfterUninstallDlc(int dlcThemeId)
    {
        ItemConfig config = ConfigLoader.GetConfig<ItemConfig>(UsedItemId);
        if (config.ThemeType == dlcThemeId&&UsedItemStarDic.Count>0)
        {
            UsedItemId = UsedItemStarDic.Keys.FirstOrDefault(id => ConfigLoader.GetConfig<ItemConfig>(id).ThemeType != dlcThemeId, UsedItemId);
        }
    }

}

[System.Serializable]
public class UnlockTableInfo : BaseUnlockInfo
{
    public UnlockTableInfo(int tableIndex, List<int> itemIds, int usedItemId) : base(tableIndex, itemIds, usedItemId)
    {
    }

    /// <summary>
    /// Starts from the in-use item's DecCustomerEatTime; when itemId has a star entry it adds
    /// UpEatSpeed of the rows in itemId's group at or below the in-use item's star.
    /// </summary>
    public float GetDecEatTimePercent(int itemId)
    {
        float originalValue = ConfigLoader.GetConfig<ItemConfig>(UsedItemId).DecCustomerEatTime;
        if (UsedItemStarDic.ContainsKey(itemId))
        {
            float addValue = GetStarEffectConfigs(itemId).Where(config => UsedItemStarDic[UsedItemId] >= config.Star).Sum(config => config.UpEatSpeed);
            return originalValue + addValue;
        }
        else
        {
            return originalValue;
        }
    }
}

[System.Serializable]
public class UnlockSeatInfo : BaseUnlockInfo
{
    public UnlockSeatInfo(int tableIndex, List<int> itemIds, int usedItemId) : base(tableIndex, itemIds, usedItemId)
    {
    }

    /// <summary>
    /// Starts from the in-use item's Tip; when itemId has a star entry it adds UpTip of the rows in
    /// itemId's group at or below the in-use item's star.
    /// </summary>
    public float GetUpTip(int itemId)
    {
        int originalValue = ConfigLoader.GetConfig<ItemConfig>(UsedItemId).Tip;
        if (UsedItemStarDic.ContainsKey(itemId))
        {
            int addValue = GetStarEffectConfigs(itemId).Where(config => UsedItemStarDic[UsedItemId] >= config.Star).Sum(config => config.UpTip);
            return originalValue + addValue;
        }
        else
        {
            return originalValue;
        }
    }
}

[System.Serializable]
public class UnlockOperationInfo : BaseUnlockInfo
{
    public UnlockOperationInfo(int tableIndex, List<int> itemIds, int usedItemId) : base(tableIndex, itemIds, usedItemId)
    {
    }

    /// <summary>
    /// Starts from the in-use item's MakeEffect; when itemId has a star entry it adds
    /// UpProductivity of the rows in itemId's group at or below the in-use item's star.
    /// </summary>
    public float GetMakeEffectPercent(int itemId)
    {
        float orignalValue = ConfigLoader.GetConfig<ItemConfig>(UsedItemId).MakeEffect;
        if (UsedItemStarDic.ContainsKey(itemId))
        {
            float addValue = GetStarEffectConfigs(itemId).Where(config => UsedItemStarDic[UsedItemId] >= config.Star).Sum(config => config.UpProductivity);
            return orignalValue + addValue;
        }
        else
        {
            return orignalValue;
        }
    }

}

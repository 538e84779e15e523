/*
 * Builds the runtime stats of one item from its config row and saved progress, then layers star
 * bonuses on top. The constructor copies base values through SetProperties, and when a save record
 * exists it loads the star effect rows whose GroupID matches the config's StarEffectID and applies
 * them through SetStarEffectConfig. Upgrade raises Star and reruns that step, which resets stats
 * from config and re-adds every bonus up to the new star, so bonuses are never counted twice.
 * Without a save record the item stays at star 0 with base stats and a null StarEffectConfigs.
 */
using System.Collections.Generic;

public class ItemInfo
{
    public int ID;

    public ItemConfig ItemConfig;

    public int Star;

    public bool IsUnlocked;

    public List<List<int>> UnlockDishes;

    public StarEffectConfig CurStarEffectConfig;

    public int UpgradeCost;

    public List<StarEffectConfig> StarEffectConfigs;

    public float MakeTime;

    public float EatTime;

    public float DecCustomerEatTime;

    public int Price;

    public int TipPerMinute;

    public int MaxTip;

    public int DecCustomerShowTime;

    public int UpCustomerWaitTime;

    public int Score;

    public float MakeEffect;

    public ItemType ItemType;

    public Classification Classification;

    /// <summary>
    /// Star 5 is the cap: at or above it no next-star cost is looked up.
    /// </summary>
    public bool IsMaxLevel => Star >= 5;

    public ItemInfo(ItemConfig itemConfig, SaveItemInfo saveItemInfo)
    {
        ID = itemConfig.ID;
        ItemConfig = itemConfig;
        ItemType = (ItemType)itemConfig.ItemType;
        Classification = (Classification)itemConfig.Type;
        SetProperties();
        if (saveItemInfo != null)
        {
            IsUnlocked = saveItemInfo.IsUnlocked;
            Star = saveItemInfo.Star;
            StarEffectConfigs = ConfigLoader.GetConfigsList<StarEffectConfig>().FindAll(config => config.GroupID == ItemConfig.StarEffectID);
            SetStarEffectConfig();
        }
        // Unlock requirements are parsed only for locked items with a non-empty config string;
        // otherwise UnlockDishes stays null.
        if (!IsUnlocked && !string.IsNullOrEmpty(itemConfig.UnlockDishes))
        {
            UnlockDishes = Util.ParseStringToIntArray(ItemConfig.UnlockDishes);
        }
    }

    public void SetProperties()
    {
        // MakeEffect is a percent cut: MakeTime 10 with MakeEffect 20 gives 10 * 0.8 = 8.
        MakeTime = ItemConfig.MakeTime * (1 - ItemConfig.MakeEffect / 100f);
        Price = ItemConfig.Price;
        EatTime = ItemConfig.EatTime * (1 - (float)ItemConfig.DecCustomerEatTime / 100);
        TipPerMinute = ItemConfig.Tip;
        // Only cash registers get a MaxTip; other items keep 0.
        if (ItemType == ItemType.CashRegister)
        {
            MaxTip = (int)ItemConfig.MaxTip;
        }
        DecCustomerShowTime = ItemConfig.DecCustomerShowTime;
        UpCustomerWaitTime = ItemConfig.UpCustomerWaitTime;
        Score = ItemConfig.Score;
        DecCustomerEatTime = ItemConfig.DecCustomerEatTime;
        MakeEffect = ItemConfig.MakeEffect;
    }

    private void SetStarEffectConfig()
    {
        // Null when the group has no row for the current star.
        CurStarEffectConfig = StarEffectConfigs.Find(config => config.Star == Star);
        if (!IsMaxLevel)
        {
            StarEffectConfig starEffectConfig = StarEffectConfigs.Find(config => config.Star == Star + 1);
            if (starEffectConfig != null)
            {
                UpgradeCost = starEffectConfig.Cost;
            }
            else
            {
                // UpgradeCost keeps its previous value in this case.
                UnityEngine.Debug.Log($"找不到对应星级表  StarEffectConfig id：{StarEffectConfigs[0].ID}");
            }
        }
        // At star 0 the base stats set by SetProperties stand unchanged.
        if (Star > 0)
        {
            // Resetting to config values first lets each recompute start from scratch;
            // TipPerMinute and MaxTip in particular are incremented in place below.
            SetProperties();
            float makeEffectPercent = 0;
            float decEatTimePercent = 0;
            float upPricePercent = 0;
            int decShowTime = 0;
            int upWaintTime = 0;
            int upScore = 0;
            foreach (StarEffectConfig config in StarEffectConfigs)
            {
                // Rows at or below the current star all count, so bonuses are cumulative: at star
                // 3 the rows for stars 1, 2 and 3 are summed.
                if (Star >= config.Star)
                {
                    makeEffectPercent += config.UpProductivity;
                    decEatTimePercent += config.UpEatSpeed;
                    upPricePercent += config.UpPrice;
                    TipPerMinute += config.UpTip;
                    upScore += config.UpRating;
                    if (ItemType == ItemType.CashRegister)
                    {
                        MaxTip += config.UpMaxTip;
                    }
                    // Customer show and wait bonuses only apply to front yard items.
                    if (Classification == Classification.FrontYard)
                    {
                        decShowTime += config.DecCustomerShowTime;
                        upWaintTime += config.UpCustomerWaitTime;
                    }
                }
            }
            // The summed percent cuts the already reduced time: 8 with a total of 10 gives 8 * 0.9
            // = 7.2.
            MakeTime *= 1 - makeEffectPercent / 100;
            EatTime *= 1 - decEatTimePercent / 100;
            float price = Price * (1 + upPricePercent / 100);
            // The cast truncates: Price 15 with a 10 percent bonus gives 16.5, stored as 16.
            Price = (int)price;
            DecCustomerShowTime += decShowTime;
            UpCustomerWaitTime += upWaintTime;
            Score += upScore;
            // These fields end up as the config percent plus the summed star percent.
            DecCustomerEatTime += decEatTimePercent;
            MakeEffect += makeEffectPercent;
        }
    }

    /// <summary>
    /// Adds star (1 by default), then rebuilds the stats and UpgradeCost for the new level.
    /// </summary>
    public void Upgrade(int star = 1)
    {
        Star += star;
        SetStarEffectConfig();
    }

}

using System.Collections.Generic;
using QFramework;
using UnityEngine;

/// <summary>
/// Chooses the visiting customers and their hidden-item drops. The customer timings and group
/// follow the score (CustomerShowConfig.ScoreRate "min,max"). Fished customers are those of the
/// group plus the customers the unlocked dishes bring (ItemConfig.FishingCustomers); at the
/// promotion board's chance (FishingModel.GetAllBoostBoardRatio, in percent) a customer of a
/// promoted dish comes instead.
/// </summary>
public class CustomerModel : AbstractModel
{
    private List<int> _boostDishIds = new List<int>();

    public CustomerShowConfig CustomerShowConfig
    {
        get
        {
            int score = this.GetModel<GameModel>().Score.Value;
            return ConfigLoader.GetConfigsList<CustomerShowConfig>().Find(config =>
            {
                var range = Util.ParseStringToIntList(config.ScoreRate);
                return score >= range[0] && score <= range[1];
            });
        }
    }

    protected override void OnInit()
    {
    }

    public void SetBoostDishId(List<int> dishIds)
    {
        _boostDishIds = dishIds;
    }

    /// <summary>
    /// groupId 0 means the group of the current score. Picked by Weight; null when none qualifies.
    /// </summary>
    public CustomerInfo GetRandomCustomerConfig(CustomerType type, int groupId)
    {
        var gameModel = this.GetModel<GameModel>();
        var itemModel = this.GetModel<ItemModel>();
        if (groupId == 0)
        {
            groupId = CustomerShowConfig.CustomerGroupID;
        }

        var configs = ConfigLoader.GetConfigsList<CustomerConfig>()
            .FindAll(x => x.Type == (int)type && x.GroupID == groupId);
        if (type == CustomerType.Normal)
        {
            List<int> customerIds;
            if (_boostDishIds.Count > 0 &&
                Random.Range(0, 100) < this.GetModel<FishingModel>().GetAllBoostBoardRatio())
            {
                configs.Clear();
                customerIds = new List<int>();
                foreach (var dishId in _boostDishIds)
                {
                    customerIds.AddRange(Util.ParseStringToIntList(ConfigLoader.GetConfig<ItemConfig>(dishId).FishingCustomers));
                }
            }
            else
            {
                customerIds = itemModel.GetUnlockedDishCustomerIds() ?? new List<int>();
            }

            foreach (var id in customerIds)
            {
                var config = ConfigLoader.GetConfig<CustomerConfig>(id);
                if (!configs.Contains(config))
                {
                    configs.Add(config);
                }
            }
        }

        var picked = gameModel.GetRandomConfigByWeight(configs, c => c.Weight);
        return picked == null ? null : new CustomerInfo(picked, gameModel, itemModel);
    }

    /// <summary>
    /// DropInfo lists "itemId,chance|itemId,chance" with the chance in percent. The first listed
    /// item not yet owned that wins its roll is dropped; 0 when none.
    /// </summary>
    public int GetWillDropItem(CustomerConfig config)
    {
        var itemModel = this.GetModel<ItemModel>();
        foreach (var pair in Util.ParseStringToIntIntDictionary(config.DropInfo))
        {
            if (!itemModel.IsItemUnlocked(pair.Key) && Random.Range(0, 100) < pair.Value)
            {
                return pair.Key;
            }
        }
        return 0;
    }

    /// <summary>
    /// The dropped item is the player's: unlocked with its score, and counted as found for its
    /// theme.
    /// </summary>
    public void DropItem(int itemId)
    {
        this.GetModel<ItemModel>().UnlockHideItem(itemId);
        this.GetModel<ThemeModel>().UnlockThemeHideItem(itemId);
    }
}

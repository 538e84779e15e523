/*
 * Builds a customer's runtime data from its config. It copies the speed and timings, loads an
 * optional character effect, and picks the dish the customer orders. The dish is drawn by weight
 * through GameModel from the dish configs in the customer's like-group, keeping only dishes that
 * ItemModel shows as unlocked.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CustomerInfo
{
    public int CustomerID;
    public CustomerConfig Config;
    public float MoveSpeed;
    public int WaitTime;
    public int EatTime;
    public ItemInfo OrderItemInfo;
    public CharacterEffectConfig EffectConfig;

    public CustomerInfo(CustomerConfig config, GameModel gameModel, ItemModel itemModel)
    {
        CustomerID = config.ID;
        Config = config;
        MoveSpeed = config.CustomerMoveSpeed;
        WaitTime = config.WaitTime;
        EatTime = config.EatTime;
        // Only a positive effect ID is looked up; otherwise EffectConfig stays null.
        if (config.CustomerEffID > 0)
        {
            EffectConfig = ConfigLoader.GetConfig<CharacterEffectConfig>(config.CustomerEffID);
        }

        SetOrderItemInfo(gameModel, itemModel);
    }

    public void SetOrderItemInfo(GameModel gameModel, ItemModel itemModel)
    {
        var customerDishConfigs = ConfigLoader.GetConfigsList<CustomerDishConfig>().FindAll(x => x.GroupID == Config.LikeGroupID);
        customerDishConfigs = customerDishConfigs.FindAll(x => itemModel.DishInfos.TryGetValue(x.LikeItemID, out var info) && info != null && info.IsUnlocked);
        // If none of the liked dishes is unlocked, the list is empty. When the weighted pick
        // returns null, OrderItemInfo keeps its previous value, which is null on first
        // construction.
        var randomConfig = gameModel.GetRandomConfigByWeight(customerDishConfigs, c => c.Weight);
        if (randomConfig != null)
        {
            OrderItemInfo = itemModel.DishInfos.TryGetValue(randomConfig.LikeItemID, out var itemInfo) ? itemInfo : null;
        }
    }
}

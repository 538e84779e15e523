using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A visitor who pays for everyone: walks its path and, for EffectConfig.Time seconds, every dish
/// sells at Attr1 times its price (GameManager.DishPriceRatio); then walks back to the spawn point
/// and leaves.
/// </summary>
public class TakeAllCustomer : RichCustomer
{
    protected override List<GameObject> Paths
    {
        get { return CustomerManager.Instance.TakeAllCustomerPaths; }
    }

    protected override void StartEffect()
    {
        GameManager.Instance.DishPriceRatio = Info.EffectConfig.Attr1;
    }

    protected override void EndEffect()
    {
        GameManager.Instance.ResetDishPriceRatio();
    }
}

/*
 * Purchase kinds: consumable, non-consumable or subscription.
 */
using UnityEngine;

namespace Obneren
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}

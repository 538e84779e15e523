using System;

/// <summary>
/// Consumable is 0, so an unset product type reads as consumable.
/// </summary>
[Serializable]
public enum PType
{
    Consumable,//消耗品
    NonConsumable,//非消耗品
    Subscription,//订阅
}

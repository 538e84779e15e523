/*
 * Reward kinds: none (0), ad removal, or currency.
 */
using System;
[Serializable]
public enum RewardType
{
    None = 0,
    RemoveAds,
    Currency,
}

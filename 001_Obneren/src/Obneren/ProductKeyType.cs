/*
 * Keys for store products: NoAds, StarterPack, three gold sizes and PUPack.
 */
using UnityEngine;

namespace Obneren
{
    public enum ProductKeyType
    {
        NoAds,
        StarterPack,
        GoldSmall,
        GoldMedium,
        GoldBig,
        PUPack
    }
}

/*
 * Chooses the ad backend; an unset value defaults to Disable, which is 0.
 */
using UnityEngine;

namespace Obneren
{
    public enum AdProvider
    {
        Disable = 0,
        Dummy = 1,

        AdMob = 2,
        UnityAdsLegacy = 3,
        LevelPlay = 4
    }
}

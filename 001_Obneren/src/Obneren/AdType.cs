/*
 * Ad formats: banner, interstitial and rewarded video, with Banner as default.
 */
using UnityEngine;

namespace Obneren
{
    public enum AdType
    {
        Banner = 0,
        Interstitial = 1,
        RewardedVideo = 2
    }
}

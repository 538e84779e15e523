using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam API for the run and answers whether the DLC theme is installed. The store
/// page ids are the stand-in's own numbers.
/// </summary>
public class SteamManager : MonoBehaviour
{
    public const uint WishID = 3000000;
    public const uint DlcId = 3000010;
    public const uint ADWishID1 = 3000020;
    public const uint ADWishID2 = 3000030;

    public static bool Initialized { get; private set; }

    private void Awake()
    {
        Initialized = SteamAPI.Init();
    }

    private void Update()
    {
        if (Initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy()
    {
        if (Initialized)
        {
            SteamAPI.Shutdown();
            Initialized = false;
        }
    }

    /// <summary>
    /// Without Steam running, the DLC counts as not installed.
    /// </summary>
    public static bool IsDlcInstalled()
    {
        return Initialized && SteamApps.BIsDlcInstalled(new AppId_t(DlcId));
    }
}

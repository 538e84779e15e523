using UnityEngine;

/// <summary>
/// Where the mini-games hand over their developer overlays. This build has no developer switch to
/// show them, so they stay as their panel left them.
/// </summary>
public static class DevPanelEnabler
{
    public static void RegisterPanel(GameObject panel)
    {
    }
}

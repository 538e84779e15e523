using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the developer overlays of the mini-games, for a developer switch to show.
/// </summary>
public static class DevPanelEnabler
{
    private static readonly List<GameObject> Panels = new List<GameObject>();

    public static void RegisterPanel(GameObject panel)
    {
        Panels.Add(panel);
    }
}

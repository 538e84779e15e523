/*
 * Looks up the skin store database asset by the name set in the common data settings and logs a
 * warning when that asset cannot be found.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public static class SkinStoreHelper
    {
        public static void SetTabState(string tabName, bool state)
        {
            SkinStoreDatabase database = RuntimeEditorUtils.GetAssetByName<SkinStoreDatabase>(InitSettings.CommonDataSettings.SkinDatabaseName);
            if (database == null) Debug.LogWarning("[Skin Store]: Skins database can't be found!");
        }

        /// <summary>
        /// Overload keyed by the SkinTab enum rather than a tab name; it performs the same database
        /// lookup.
        /// </summary>
        public static void SetTabState(SkinTab tabType, bool state)
        {
            SkinStoreDatabase database = RuntimeEditorUtils.GetAssetByName<SkinStoreDatabase>(InitSettings.CommonDataSettings.SkinDatabaseName);
            if (database == null) Debug.LogWarning("[Skin Store]: Skins database can't be found!");
        }
    }
}

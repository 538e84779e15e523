// Stand-in for Steamworks.NET (the Steam service): SteamAPI, in-memory SteamUserStats, SteamApps DLC answers, SteamFriends overlay logging.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t(value);
        }

        public static explicit operator uint(AppId_t that)
        {
            return that.m_AppId;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    /// <summary>
    /// The stand-in Steam client is always there: Init succeeds and no restart through Steam is
    /// needed.
    /// </summary>
    public static class SteamAPI
    {
        public static bool Init()
        {
            return true;
        }

        public static bool RestartAppIfNecessary(AppId_t ownAppId)
        {
            return false;
        }

        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
        }
    }

    /// <summary>
    /// Achievements and stats of the player, kept in memory for the run.
    /// </summary>
    public static class SteamUserStats
    {
        private static readonly HashSet<string> Achievements = new HashSet<string>();
        private static readonly Dictionary<string, int> IntStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> FloatStats = new Dictionary<string, float>();

        public static bool RequestCurrentStats()
        {
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            Achievements.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = Achievements.Contains(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            Achievements.Remove(pchName);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            IntStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            FloatStats[pchName] = fData;
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            IntStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            FloatStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool StoreStats()
        {
            return true;
        }
    }

    public static class SteamApps
    {
        private static readonly HashSet<uint> InstalledDlcs = new HashSet<uint>();

        /// <summary>
        /// No DLC is installed unless a test has said so through SetDlcInstalledForTest.
        /// </summary>
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return InstalledDlcs.Contains(appID.m_AppId);
        }

        /// <summary>
        /// For tests only: marks a DLC as installed or not installed.
        /// </summary>
        public static void SetDlcInstalledForTest(AppId_t appID, bool installed)
        {
            if (installed)
            {
                InstalledDlcs.Add(appID.m_AppId);
            }
            else
            {
                InstalledDlcs.Remove(appID.m_AppId);
            }
        }
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0,
        k_EOverlayToStoreFlag_AddToCart = 1,
        k_EOverlayToStoreFlag_AddToCartAndShow = 2,
    }

    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default = 0,
        k_EActivateGameOverlayToWebPageMode_Modal = 1,
    }

    /// <summary>
    /// There is no overlay: the requests are logged.
    /// </summary>
    public static class SteamFriends
    {
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            Debug.Log($"Steam overlay: store page of app {nAppID} ({eFlag})");
        }

        public static void ActivateGameOverlayToWebPage(string pchURL,
            EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
        {
            Debug.Log($"Steam overlay: web page {pchURL}");
        }
    }
}

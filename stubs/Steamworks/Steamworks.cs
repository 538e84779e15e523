// Stand-in for Steamworks.NET (the Steam service): SteamAPI, in-memory SteamUserStats, SteamApps answering no DLC installed.
using System.Collections.Generic;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    /// <summary>
    /// The stand-in Steam client is always there: Init succeeds.
    /// </summary>
    public static class SteamAPI
    {
        public static bool Init()
        {
            return true;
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

        public static bool GetStat(string pchName, out int pData)
        {
            IntStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool StoreStats()
        {
            return true;
        }
    }

    public static class SteamApps
    {
        /// <summary>
        /// No DLC is installed.
        /// </summary>
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return false;
        }
    }
}

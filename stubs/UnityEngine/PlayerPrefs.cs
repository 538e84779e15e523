// Stand-in for UnityEngine.PlayerPrefs (Unity engine API): key/value preferences kept in <persistentDataPath>/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values live in memory and are written to the file by Save() and on EngineLoop.Quit() (as Unity writes them on
    /// quit). The file is (re)loaded whenever persistentDataPath differs from the folder last loaded.
    /// </summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;
        private static string loadedDir;

        private static Store Current
        {
            get
            {
                string dir = Application.persistentDataPath;
                if (store == null || dir != loadedDir)
                {
                    store = Load(dir);
                    loadedDir = dir;
                }
                return store;
            }
        }

        private static string FileIn(string dir)
        {
            return Path.Combine(dir, "PlayerPrefs.json");
        }

        private static Store Load(string dir)
        {
            string file = FileIn(dir);
            if (!File.Exists(file))
            {
                return new Store();
            }
            try
            {
                Store s = JsonSerializer.Deserialize<Store>(File.ReadAllText(file));
                if (s == null)
                {
                    return new Store();
                }
                s.strings = s.strings ?? new Dictionary<string, string>();
                return s;
            }
            catch (JsonException e)
            {
                Debug.LogError("PlayerPrefs: " + file + " is not readable (" + e.Message + "); starting empty.");
                return new Store();
            }
        }

        // EngineLoop.Reset: forget what is in memory; the next access reads the file again.
        internal static void Forget()
        {
            store = null;
            loadedDir = null;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Current.strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Current.strings[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Current.strings.ContainsKey(key);
        }

        public static void Save()
        {
            if (store == null)
            {
                return;
            }
            Directory.CreateDirectory(loadedDir);
            var options = new JsonSerializerOptions { WriteIndented = true };
            string file = FileIn(loadedDir);
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(store, options));
            File.Move(tmp, file, true);
        }
    }
}

// Stand-in for UnityEngine.Resources (Unity engine API): text assets from Resources/ beside the program, blank other assets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Load&lt;TextAsset&gt;("Configs/X") reads &lt;AppContext.BaseDirectory&gt;/Resources/Configs/X.json (or .txt) and
    /// gives null when neither exists. Other asset types come back as blank placeholders named by the path (a prefab is
    /// a blank GameObject asset that answers GetComponent&lt;T&gt;() with a blank T). The same path and type give the
    /// same object each time.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path;
            Object found;
            if (cache.TryGetValue(key, out found) && !found.destroyed)
            {
                return found;
            }
            found = Make(path, systemTypeInstance);
            if (!ReferenceEquals(found, null))
            {
                cache[key] = found;
            }
            return found;
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }

        private static Object Make(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                foreach (string ext in new[] { ".json", ".txt" })
                {
                    if (File.Exists(baseName + ext))
                    {
                        var asset = new TextAsset();
                        asset.name = Path.GetFileName(path);
                        asset.text = File.ReadAllText(baseName + ext);
                        return asset;
                    }
                }
                return null;
            }
            if (type == typeof(GameObject))
            {
                return Placeholders.NewPrefabAsset(path);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Placeholders.NewPrefabAsset(path);
                return prefab.GetComponent(type);
            }
            return Placeholders.MakeBlankObject(type, path, 1, null);
        }
    }
}

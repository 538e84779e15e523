/*
 * Loads JSON config tables from resources on first use and caches them by path. The first request
 * for a path parses the TextAsset with LitJson into Configs<T> and indexes the rows by ID; later
 * requests read the cache. Typed overloads get the path from ConfigPath and the row type, and the
 * others take it directly. List results are cached separately in configLists.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public static class ConfigLoader
{
    /// <summary>
    /// Path → (ID → row). A path is stored only after a load succeeds, so a failed load is tried
    /// again on the next request.
    /// </summary>
    private static Dictionary<string, Dictionary<int, Config>> configs = new Dictionary<string, Dictionary<int, Config>>();
    private static Dictionary<string, object> configLists = new Dictionary<string, object>();

    private static bool LoadConfigs<T>(string path) where T : Config
    {
        var textAsset = ResManager.Instance.Load<TextAsset>(path);
        string json = textAsset != null ? textAsset.text : null;
        // A missing asset and empty text take the same path: log, return false, cache nothing.
        if (string.IsNullOrWhiteSpace(json))
        {
            Debug.LogError("配置表:" + path + " 不存在。");
            return false;
        }

        var table = JsonMapper.ToObject<Configs<T>>(json);
        configs[path] = new Dictionary<int, Config>(table.info.Count);
        foreach (var config in table.info)
        {
            try
            {
                // Dictionary.Add throws on a duplicate ID; the whole table is then dropped, so no
                // partly filled table stays cached.
                configs[path].Add(config.ID, config);
            }
            catch (Exception)
            {
                Debug.LogError(string.Format("配置表:{0} ID：{1}重复。", path, config.ID));
                configs.Remove(path);
                return false;
            }
        }

        return true;
    }

    public static T GetConfig<T>(int id, bool isNoLog = false) where T : Config
    {
        return GetConfig<T>(ConfigPath.GetPath<T>(), id, isNoLog);
    }

    public static List<T> GetConfigsList<T>() where T : Config
    {
        return GetConfigsList<T>(ConfigPath.GetPath<T>());
    }

    public static T GetConfig<T>(string path, int id, bool isNoLog = false) where T : Config
    {
        // Short-circuit: LoadConfigs runs only when the path is not cached yet.
        if (!configs.ContainsKey(path) && !LoadConfigs<T>(path))
        {
            return null;
        }

        if (configs[path].ContainsKey(id))
        {
            return (T)configs[path][id];
        }

        if (!isNoLog)
        {
            Debug.LogError(string.Format("配置表:{0} ID：{1}不存在。", path, id));
        }

        return null;
    }

    public static Dictionary<int, T> GetConfigs<T>() where T : Config
    {
        return GetConfigs<T>(ConfigPath.GetPath<T>());
    }

    public static Dictionary<int, T> GetConfigs<T>(string path) where T : Config
    {
        if (!configs.ContainsKey(path) && !LoadConfigs<T>(path))
        {
            return null;
        }

        // Builds a new dictionary on each call, so callers can edit it without changing the cache;
        // the row objects are shared.
        var result = new Dictionary<int, T>(configs[path].Count);
        foreach (var pair in configs[path])
        {
            result.Add(pair.Key, (T)pair.Value);
        }

        return result;
    }

    private static List<T> GetConfigsList<T>(string path) where T : Config
    {
        if (configLists.ContainsKey(path))
        {
            // Returns a copy so callers cannot change the cached list.
            return new List<T>(configLists[path] as List<T>);
        }

        if (!configs.ContainsKey(path) && !LoadConfigs<T>(path))
        {
            return null;
        }

        var result = new List<T>(configs[path].Count);
        foreach (var pair in configs[path])
        {
            result.Add((T)pair.Value);
        }

        // Caches a separate copy from the one returned, for the same reason.
        configLists.Add(path, new List<T>(result));
        return result;
    }
}

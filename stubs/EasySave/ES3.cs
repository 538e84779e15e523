// Stand-in for Easy Save 3: ES3.Save/Load by key, kept as JSON in <persistentDataPath>/SaveFile.es3; the [ES3Serializable] attribute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES3
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

    private static string _loadedPath;
    private static Dictionary<string, JsonElement> _entries = new Dictionary<string, JsonElement>();

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "SaveFile.es3"); }
    }

    /// <summary>
    /// The entries of the current save file, read again whenever the data folder has changed.
    /// </summary>
    private static Dictionary<string, JsonElement> Entries
    {
        get
        {
            var path = FilePath;
            if (path != _loadedPath)
            {
                _loadedPath = path;
                _entries = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path), Options)
                    : new Dictionary<string, JsonElement>();
            }
            return _entries;
        }
    }

    public static void Save<T>(string key, T value)
    {
        var entries = Entries;
        entries[key] = JsonSerializer.SerializeToElement(value, Options);
        Directory.CreateDirectory(Path.GetDirectoryName(_loadedPath));
        File.WriteAllText(_loadedPath, JsonSerializer.Serialize(entries, Options));
    }

    public static T Load<T>(string key, T defaultValue)
    {
        JsonElement element;
        if (!Entries.TryGetValue(key, out element))
        {
            return defaultValue;
        }
        return element.Deserialize<T>(Options);
    }
}

/// <summary>
/// In Easy Save this attribute also makes private fields saveable, but nothing in this stub reads
/// it, and System.Text.Json with IncludeFields writes only public fields and properties.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property)]
public class ES3SerializableAttribute : Attribute
{
}

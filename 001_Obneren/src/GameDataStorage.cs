using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using QFramework;
using UnityEngine;

/// <summary>
/// The save: each key holds its value as JSON in PlayerPrefs, written at once. Saved classes are
/// read back field by field, without running their constructors, as Unity's serializers do.
/// </summary>
public class GameDataStorage : IStorage
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { CreateWithoutConstructor } }
    };

    private static void CreateWithoutConstructor(JsonTypeInfo typeInfo)
    {
        Type type = typeInfo.Type;
        if (typeInfo.Kind == JsonTypeInfoKind.Object && type.IsClass && !type.IsAbstract &&
            type.GetConstructor(Type.EmptyTypes) == null)
        {
            typeInfo.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
        }
    }

    public void Save<T>(string key, T value)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(value, Options));
        PlayerPrefs.Save();
    }

    public T Load<T>(string key, T defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        return JsonSerializer.Deserialize<T>(PlayerPrefs.GetString(key), Options);
    }

    public void SaveDic<T, K>(string key, Dictionary<T, K> value)
    {
        Save(key, value);
    }

    public Dictionary<T, K> LoadDic<T, K>(string key, Dictionary<T, K> defaultValue)
    {
        return Load(key, defaultValue);
    }

    /// <summary>
    /// Loads the property's saved value (or the default) and saves it again on every change.
    /// </summary>
    public void InitValue<T>(BindableProperty<T> property, string key, T defaultValue)
    {
        property.Value = Load(key, defaultValue);
        property.Register(value => Save(key, value));
    }
}

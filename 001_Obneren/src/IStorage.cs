/*
 * Persistence by string key: values and dictionaries are saved and loaded, and loads take a
 * default.
 */
using System.Collections.Generic;
using QFramework;

public interface IStorage : IUtility
{
    void Save<T>(string key, T value);
    T Load<T>(string key,T defaultValue);
    void SaveDic<T,K>(string key, Dictionary<T,K> value);
    Dictionary<T,K> LoadDic<T,K>(string key,Dictionary<T,K> defaultValue);
    /// <summary>
    /// Binds a BindableProperty to a stored key, with a fallback value.
    /// </summary>
    void InitValue<T>(BindableProperty<T> property, string key, T defaultValue);
}

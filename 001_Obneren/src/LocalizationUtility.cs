using UnityEngine;

/// <summary>
/// Language indices in the order SettingPanel lists them, and the LocalizationConfig column of
/// each language.
/// </summary>
public static class LocalizationUtility
{
    static readonly SystemLanguage[] _languages = new SystemLanguage[]
    {
        SystemLanguage.ChineseSimplified,
        SystemLanguage.ChineseTraditional,
        SystemLanguage.English,
        SystemLanguage.Japanese,
        SystemLanguage.Korean,
        SystemLanguage.Spanish,
        SystemLanguage.Portuguese,
        SystemLanguage.French,
        SystemLanguage.German,
        SystemLanguage.Russian,
    };

    /// <summary>
    /// 0..9; Chinese counts as Simplified Chinese, a language without a column as English.
    /// </summary>
    public static int GetLanguageTextIndex(SystemLanguage language)
    {
        if (language == SystemLanguage.Chinese)
        {
            language = SystemLanguage.ChineseSimplified;
        }
        int index = System.Array.IndexOf(_languages, language);
        return index < 0 ? 2 : index;
    }

    public static SystemLanguage GetSystemLanguageByIndex(int index)
    {
        if (index < 0 || index >= _languages.Length)
        {
            return SystemLanguage.English;
        }
        return _languages[index];
    }

    /// <summary>
    /// The text of the row in the language's column; English where that column is empty.
    /// </summary>
    public static string GetText(LocalizationConfig config, SystemLanguage language)
    {
        string text;
        switch (GetSystemLanguageByIndex(GetLanguageTextIndex(language)))
        {
            case SystemLanguage.ChineseSimplified: text = config.SimplifiedChinese; break;
            case SystemLanguage.ChineseTraditional: text = config.TraditionalChinese; break;
            case SystemLanguage.Japanese: text = config.Japanese; break;
            case SystemLanguage.Korean: text = config.Korean; break;
            case SystemLanguage.Spanish: text = config.Spanish; break;
            case SystemLanguage.Portuguese: text = config.Portuguese; break;
            case SystemLanguage.French: text = config.French; break;
            case SystemLanguage.German: text = config.German; break;
            case SystemLanguage.Russian: text = config.Russian; break;
            default: text = config.English; break;
        }
        return string.IsNullOrEmpty(text) ? config.English : text;
    }
}

using System.Collections.Generic;
using QFramework;
using TMPro;
using UnityEngine;

/// <summary>
/// Texts by ID from LocalizationConfig in the current language. A label given to Get is
/// remembered and written again when the language changes, unless its caller has since put other
/// text on it.
/// </summary>
public class LocalizationManager
{
    const string LanguageKey = "Language";

    private static LocalizationManager _instance;

    public static LocalizationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalizationManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Fired after the language has changed.
    /// </summary>
    public EasyEvent OnChangeLanguage = new EasyEvent();

    class LabelText
    {
        public int ID;
        public string Suffix;
        public string FormatValue;
        public string LastText;
    }

    readonly Dictionary<TMP_Text, LabelText> _labels = new Dictionary<TMP_Text, LabelText>();

    SystemLanguage _language;

    LocalizationManager()
    {
        // The saved language, else English.
        string saved = PlayerPrefs.GetString(LanguageKey, string.Empty);
        if (!System.Enum.TryParse(saved, out _language))
        {
            _language = SystemLanguage.English;
        }
    }

    public SystemLanguage GetLanguage()
    {
        return _language;
    }

    public void ChangeLanguage(SystemLanguage language)
    {
        _language = language;
        PlayerPrefs.SetString(LanguageKey, language.ToString());
        PlayerPrefs.Save();

        foreach (var pair in new List<KeyValuePair<TMP_Text, LabelText>>(_labels))
        {
            if (pair.Key == null || pair.Key.text != pair.Value.LastText)
            {
                _labels.Remove(pair.Key);
                continue;
            }
            SetLabel(pair.Key, pair.Value);
        }

        OnChangeLanguage.Trigger();
    }

    /// <summary>
    /// The text of id in the current language ("" when the row is missing).
    /// </summary>
    public string Get(int id)
    {
        var config = ConfigLoader.GetConfig<LocalizationConfig>(id);
        if (config == null)
        {
            return string.Empty;
        }
        return LocalizationUtility.GetText(config, _language) ?? string.Empty;
    }

    /// <summary>
    /// Returns the text of id as it is (callers append or format the value themselves). When a
    /// TMP label is given it is set to the text with formatValue put into its {0} and suffix
    /// appended, and re-set on a language change.
    /// </summary>
    public string Get(int id, Component label, string suffix = null, string formatValue = null)
    {
        var text = label as TMP_Text;
        if (text != null)
        {
            var labelText = new LabelText { ID = id, Suffix = suffix, FormatValue = formatValue };
            _labels[text] = labelText;
            SetLabel(text, labelText);
        }
        return Get(id);
    }

    void SetLabel(TMP_Text label, LabelText labelText)
    {
        string value = Get(labelText.ID);
        if (labelText.FormatValue != null)
        {
            value = string.Format(value, labelText.FormatValue);
        }
        if (labelText.Suffix != null)
        {
            value += labelText.Suffix;
        }
        label.text = value;
        labelText.LastText = value;
    }
}

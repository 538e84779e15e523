/// <summary>
/// Localization row: one text string per language column, under the inherited ID.
/// </summary>
public class LocalizationConfig : Config
{
    public string SimplifiedChinese;
    public string TraditionalChinese;
    public string English;
    public string Japanese;
    public string Korean;
    public string German;
    public string French;
    public string Russian;
    public string Portuguese;
    public string Spanish;
}

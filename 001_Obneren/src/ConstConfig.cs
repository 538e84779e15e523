/// <summary>
/// Named constant row, holding a number, a string or both.
/// </summary>
public class ConstConfig : Config
{
    public float Value;
    public string StringValue;

    /// <summary>
    /// Row IDs named in code.
    /// </summary>
    public enum EnumID
    {
        SheepPlusScore = 71, // 羊了个羊每次消除加分
        ScrewPlusScore = 72, // 拧螺丝每次加分
    }
}

/// <summary>
/// Named constant row, holding a number, a string or both.
/// </summary>
public class ConstConfig : Config
{
    public float Value;
    public string StringValue;
}

/// <summary>
/// Fishing level row mapping a Level to its Exp and UnlockIndex.
/// </summary>
public class FishingLevelConfig : Config
{
    public int Level;
    public int Exp;
    public int UnlockIndex;
}

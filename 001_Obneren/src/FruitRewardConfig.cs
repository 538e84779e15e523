/// <summary>
/// Fruit reward row pairing a NeedScore string with a Reward string.
/// </summary>
public class FruitRewardConfig : Config
{
    public string NeedScore;
    public string Reward;
}

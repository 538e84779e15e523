/// <summary>
/// Screw reward row pairing a NeedScore string with a Reward string.
/// </summary>
public class ScrewRewardConfig : Config
{
    public string NeedScore;
    public string Reward;
}

/// <summary>
/// Difficulty row: player and AI money maximums, reward ID and four round IDs.
/// </summary>
public class PokeConfig : Config
{
    public int HardLevel;
    public int PlayerMaxMoney;
    public int AIMaxMoney;
    public int RewardID;

    public int Round1ID;
    public int Round2ID;
    public int Round3ID;
    public int Round4ID;
}

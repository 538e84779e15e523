/// <summary>
/// Level row with score strings, unlock index, reward strings and a GroupID.
/// </summary>
public class BigPizzaLevelConfig : Config
{
    public int LevelID;
    public string NeedScore;
    public int UnlockIndex;
    public string Reward;
    public int GroupID;
    public string EveryScore;
    public string PizzaReward;
}

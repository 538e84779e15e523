/*
 * Sheep level row: difficulty, NeedScore string, reward and pass reward strings.
 */
using System.Security.Cryptography;

public class SheepConfig : Config
{
    public int Difficulty;
    public string NeedScore;
    public string Reward;
    public string PassReward;
}

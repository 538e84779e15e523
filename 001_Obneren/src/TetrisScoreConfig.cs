/// <summary>
/// Tetris score row with DispelCount, HardLevel and an EveryScore string.
/// </summary>
public class TetrisScoreConfig : Config
{
    public int DispelCount;
    public int HardLevel;
    public string EveryScore;
}

/// <summary>
/// Tetris reward row pairing a NeedScore string with a Reward string.
/// </summary>
public class TetrisConfig : Config
{
    public string NeedScore;
    public string Reward;
}

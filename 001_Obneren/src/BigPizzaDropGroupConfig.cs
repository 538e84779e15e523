/// <summary>
/// Drop group entry pairing a Level with a Weight under a GroupID.
/// </summary>
public class BigPizzaDropGroupConfig : Config
{
    public int GroupID;
    public int Level;
    public int Weight;
}

/// <summary>
/// Drop table row tying a GroupID and Wave string to a DropGroupID.
/// </summary>
public class BigPizzaDropConfig : Config
{
    public int GroupID;
    public string Wave;
    public int DropGroupID;
}

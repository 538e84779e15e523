/// <summary>
/// The saved state of one employee; new records start locked with zero stars.
/// </summary>
public class SaveEmployeeInfo
{
    public int ID;
    public bool IsUnlocked;
    public int Star;

    public SaveEmployeeInfo(int id)
    {
        ID = id;
    }
}

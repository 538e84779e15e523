/// <summary>
/// Chip row per HardGroupID and Star, with add value, reward and BigChip.
/// </summary>
public class PokeChipConfig : Config
{
    public int HardGroupID;
    public int Star;
    public int AddValue;
    public string Reward;
    public int BigChip;
}

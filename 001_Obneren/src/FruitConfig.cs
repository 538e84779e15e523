/// <summary>
/// Fruit row pointing to ratio, skill and luck groups by ID.
/// </summary>
public class FruitConfig : Config
{
    public string LatScoreRange;
    public int RatioGroupId;
    public string SkillGroupId;
    public int LuckGroupId;
}

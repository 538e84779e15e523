/// <summary>
/// Customer appearance row: score rate, customer group and per-type time values.
/// </summary>
public class CustomerShowConfig : Config
{
    public int TranslateID;
    public string ScoreRate;
    public int CustomerGroupID;
    public int NormalTime;
    public int RichTime;
    public int BoostTime;
    public int TakeAllTime;
    public int SpecialTime;
}

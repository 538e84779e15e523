/// <summary>
/// Star upgrade row per GroupID and Star: cost, increases to rating, price, productivity, tip, eat
/// speed and max tip, customer timing changes, employee effect and score.
/// </summary>
public class StarEffectConfig : Config
{
    public int GroupID;
    public int Star;
    public int Describe;
    public int Cost;
    public int UpRating;
    public int UpPrice;
    public float UpProductivity;
    public int UpTip;
    public float UpEatSpeed;
    public int UpMaxTip;

    public int DecCustomerShowTime;
    public int UpCustomerWaitTime;
    public int EmployeeEffectID;
    public int DecOrderTime;
    public int Score;
}

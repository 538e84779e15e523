/// <summary>
/// Fishing effect row: level limit and cost, boost customer count, ten ratios from One to Deca, and
/// boost ticket and board ratios.
/// </summary>
public class FishingEffectConfig : Config
{
    public int LevelLimit;
    public int Cost;
    public int BoostCustomerCount;
    public int OneRatio;
    public int DoubleRatio;
    public int TripleRatio;
    public int QuadrupleRatio;
    public int PentaRatio;
    public int HexaRatio;
    public int HeptaRatio;
    public int OctaRatio;
    public int NonaRatio;
    public int DecaRatio;
    public int BoostTicketLimit;
    public int BoostTicketRatio;
    public int BoostBoardRatio;
}

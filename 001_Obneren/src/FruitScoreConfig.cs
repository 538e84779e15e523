/// <summary>
/// Fruit score row holding Ratio, Coin and ScoreExchange integers.
/// </summary>
public class FruitScoreConfig : Config
{
    public int Ratio;
    public int Coin;
    public int ScoreExchange;
}

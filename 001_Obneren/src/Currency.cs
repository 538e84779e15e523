
public class Currency
{
}

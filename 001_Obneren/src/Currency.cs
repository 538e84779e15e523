/// <summary>
/// A currency of the screw puzzle's store, as Obneren.CurrencyCallback names it; the store has
/// Coins only (Obneren.CurrencyType) and nothing reads a currency's state.
/// </summary>
public class Currency
{
}

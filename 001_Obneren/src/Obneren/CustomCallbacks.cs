/*
 * Callback for currency changes, passing the currency and the difference.
 */
namespace Obneren
{
    public delegate void CurrencyCallback(Currency currency, int difference);
}

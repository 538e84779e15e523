/*
 * Currency kinds; Coins is the only member, so its value is 0.
 */
using UnityEngine;

namespace Obneren
{
	public enum CurrencyType 
	{
        Coins
	}
}

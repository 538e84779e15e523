/*
 * Screen edge for a banner; Bottom is the zero default.
 */
using UnityEngine;

namespace Obneren
{
	public enum BannerPosition 
	{
        Bottom = 0,
        Top = 1
	}
}

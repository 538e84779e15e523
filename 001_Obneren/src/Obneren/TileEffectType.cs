/*
 * Effects a tile can carry, with None as the zero default.
 */
using UnityEngine;

namespace Obneren
{
	public enum TileEffectType
	{
        None,
        Unknown,
        Crate,
        Ice,
        Link
    }
}

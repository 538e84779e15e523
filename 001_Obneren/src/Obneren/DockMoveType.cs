/*
 * Tells submit moves apart from shift moves, with Submit as default.
 */
using UnityEngine;

namespace Obneren
{
    public enum DockMoveType
    {
        Submit,
        Shift
    }
}

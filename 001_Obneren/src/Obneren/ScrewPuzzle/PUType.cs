/*
 * The ScrewPuzzle PUType members, separate from the Obneren.PUType members.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public enum PUType 
    {
        DestroyPlank,
        AddExtraHole,
        RemoveScrew,
        Timer
    }
}

using UnityEngine;

namespace Obneren
{
    public enum PUType 
    {
        /// <summary>
        /// This shares its name with Obneren.ScrewPuzzle.PUType, so the namespace decides which
        /// one is meant.
        /// </summary>
        Undo,
        Shuffle,
        Hint,
        ExtraSlot,
        MoveOut
    }
}

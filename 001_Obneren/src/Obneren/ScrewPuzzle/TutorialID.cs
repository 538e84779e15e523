/*
 * Screw puzzle tutorial IDs, with None first as the default value.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public enum TutorialID
    {
        None,
        FirstLevel,
        PURemovePlank,
        PUExtraHole,
        PURemoveScrew,
        PUTimer
    }
}

/*
 * An empty ScriptableObject type with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class ScrewGameData : ScriptableObject
    {
    }
}

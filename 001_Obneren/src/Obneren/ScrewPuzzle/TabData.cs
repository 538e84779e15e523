using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class TabData : ScriptableObject
    {
    }
}

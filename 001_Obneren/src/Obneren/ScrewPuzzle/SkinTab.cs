/*
 * Skin menu tabs; Planks is the only one.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public enum SkinTab 
    {
        Planks
    }
}

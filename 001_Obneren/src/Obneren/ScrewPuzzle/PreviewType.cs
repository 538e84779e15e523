/*
 * Chooses 2D or 3D preview, with 2D as the zero default.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public enum PreviewType
    {
        Preview_2D = 0,
        Preview_3D = 1
    }
}

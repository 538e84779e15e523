/*
 * Plank kinds with explicit values: 1 to 6 match the number in the Normal_size names, and custom
 * kinds start at 10, leaving 7 to 9 unused.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    [System.Serializable]
    public enum PlankType
    {
        /// <summary>
        /// No member has 0, so a default PlankType matches no name.
        /// </summary>
        Normal_size_1 = 1,
        Normal_size_2 = 2,
        Normal_size_3 = 3,
        Normal_size_4 = 4,
        Normal_size_5 = 5,
        Normal_size_6 = 6,

        Custom_size_C = 10,
        Custom_size_Circle = 11,
        Custom_size_Donut = 12,

        Custom_shape_Dot = 13,
        Custom_shape_Plus = 14,
        Custom_shape_L = 15,
        Custom_shape_Rect = 16,
        Custom_shape_Rhombus = 17,
        Custom_shape_U = 18,
        Custom_shape_Square_big = 19,
        Custom_shape_Square_small = 20,
        Custom_shape_Triangle = 21,
        Custom_shape_E = 22,
        Custom_shape_Star = 23
    }
}

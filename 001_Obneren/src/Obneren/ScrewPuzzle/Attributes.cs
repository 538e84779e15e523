/*
 * Two attribute types for marking members; neither keeps any data.
 */
using System;

namespace Obneren.ScrewPuzzle
{
    public class DrawReferenceAttribute : Attribute { }

    public class LineSpacerAttribute : Attribute
    {
        /// <summary>
        /// The title and space are accepted but not stored.
        /// </summary>
        public LineSpacerAttribute(string title, int space = 0) { }
    }
}

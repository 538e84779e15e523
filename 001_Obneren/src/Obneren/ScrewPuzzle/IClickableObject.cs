using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    /// <summary>
    /// This differs from Obneren.IClickableObject: it receives the click point and exposes a
    /// Position.
    /// </summary>
    public interface IClickableObject
    {
        void OnObjectClicked(Vector3 clickPosition);

        Vector3 Position { get; }
    }
}

/*
 * Dock item exposing its transform and object, moved along a path with a completion callback.
 */
using UnityEngine;

namespace Obneren
{
    public interface IDockElement
    {
        Transform Transform { get; }
        GameObject GameObject { get; }

        void MoveTo(Vector3[] path, bool isSlotsMovement, SimpleCallback onCompleted);
    }
}

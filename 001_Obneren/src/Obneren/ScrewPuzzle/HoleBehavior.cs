/*
 * Abstract base for clickable holes, each set inactive in Awake; subclasses may change IsActive
 * and override the empty click and discard handlers.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public abstract class HoleBehavior : MonoBehaviour, IClickableObject
    {
        public Vector3 Position => transform.position;

        public bool IsActive { get; protected set; }

        private void Awake()
        {
            IsActive = false; // Holes are initially inactive
        }

        public virtual void OnObjectClicked(Vector3 clickPosition)
        {
        }

        public virtual void Discard()
        {
        }
    }
}

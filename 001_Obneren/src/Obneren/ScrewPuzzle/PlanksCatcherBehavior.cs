/*
 * A trigger zone that disables a flying plank when it enters or leaves, skipping planks already
 * marked as being disabled.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class PlanksCatcherBehavior : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D collision)
        {
            // The plank is looked up on the collider's attached Rigidbody2D, so colliders on a
            // plank's child objects match too.
            var flyingPlank = collision.attachedRigidbody.GetComponent<PlankBehavior>();

            if (flyingPlank != null && flyingPlank.IsFlying() && !flyingPlank.IsBeingDisabled)
            {
                flyingPlank.Disable();
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            var flyingPlank = collision.attachedRigidbody.GetComponent<PlankBehavior>();

            if (flyingPlank != null && flyingPlank.IsFlying() && !flyingPlank.IsBeingDisabled)
            {
                flyingPlank.Disable();
            }
        }
    }
}

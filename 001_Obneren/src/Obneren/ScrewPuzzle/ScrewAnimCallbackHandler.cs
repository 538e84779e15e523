/*
 * Forwards the unscrew animation-end callback, received on this object, to the screw behaviour
 * assigned in the inspector.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class ScrewAnimCallbackHandler : MonoBehaviour
    { 
        [SerializeField]
        private ScrewBehavior behavior;

        public void OnUnscrewPUAnimEnded()
        {
            behavior.OnUnscrewPUAnimEnded();
        }
    }
}

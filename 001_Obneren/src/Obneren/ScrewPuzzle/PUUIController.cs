/*
 * Exposes the three power-up buttons and relays clicks and redraws. Each PUUIBehavior passes its
 * button click to ScrewPUController.UsePowerUp for its own PUType. Whenever ScrewPUController
 * raises SelectionChanged, the controller fans it out to every behavior. Each behavior then raises
 * its OnRedraw, so the UI can reread the selection state through Behavior.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    /// <summary>
    /// The power-up buttons' side: one UI behaviour per power-up, in PUType order (DestroyPlank,
    /// AddExtraHole, RemoveScrew).
    /// </summary>
    public class PUUIController : MonoBehaviour
    {
        private PUUIBehavior[] uiBehaviors;

        /// <summary>
        /// The array is built on the first read, and that same read subscribes Redraw to
        /// SelectionChanged; until something reads UIBehaviors, no redraws arrive.
        /// </summary>
        public PUUIBehavior[] UIBehaviors
        {
            get
            {
                if (uiBehaviors == null)
                {
                    uiBehaviors = new[]
                    {
                        new PUUIBehavior(PUType.DestroyPlank),
                        new PUUIBehavior(PUType.AddExtraHole),
                        new PUUIBehavior(PUType.RemoveScrew)
                    };
                    ScrewPUController.SelectionChanged += Redraw;
                }

                return uiBehaviors;
            }
        }

        private void OnDestroy()
        {
            // This removes the handler added on the first read of UIBehaviors; removing a handler
            // that was never added leaves the event unchanged.
            ScrewPUController.SelectionChanged -= Redraw;
        }

        private void Redraw()
        {
            foreach (PUUIBehavior uiBehavior in UIBehaviors)
            {
                uiBehavior.Redraw();
            }
        }
    }

    public class PUUIBehavior
    {
        private readonly PUType puType;

        /// <summary>
        /// Called whenever the power-up's state may have changed.
        /// </summary>
        public SimpleCallback OnRedraw;

        /// <summary>
        /// Looked up on every read, so this is null until ScrewPUController.Init has run, because
        /// GetBehavior returns null without a controller.
        /// </summary>
        public PUBehavior Behavior => ScrewPUController.GetBehavior(puType);

        public PUUIBehavior(PUType puType)
        {
            this.puType = puType;
        }

        public void OnButtonClicked()
        {
            // A targeted power-up only toggles its selection here, while AddExtraHole acts at
            // once; the bool result is not used.
            ScrewPUController.UsePowerUp(puType);
        }

        public void Redraw()
        {
            // Nothing happens when no UI has subscribed.
            OnRedraw?.Invoke();
        }
    }
}

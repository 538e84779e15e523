/*
 * Overlay panel with Init and Clear calls, timed Show and Hide that report completion, and state
 * and loading toggles.
 */
using UnityEngine;

namespace Obneren
{
    public interface IOverlayPanel
    {
        public void Init();
        public void Clear();

        public void Show(float duration, SimpleCallback onCompleted);
        public void Hide(float duration, SimpleCallback onCompleted);

        public void SetState(bool state);
        public void SetLoadingState(bool state);
    }
}

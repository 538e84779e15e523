using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    /// <summary>
    /// The power-ups acting on the level. AddExtraHole acts at once; DestroyPlank and RemoveScrew
    /// are selected first and act on the next plank or screw clicked. Used reports each use, so the
    /// caller can charge for it.
    /// </summary>
    public class ScrewPUController : MonoBehaviour
    {
        private static ScrewPUController powerUpController;

        private Dictionary<PUType, PUBehavior> behaviors;

        public static event Action<PUType> Used;
        /// <summary>
        /// A power-up was selected or deselected.
        /// </summary>
        public static event SimpleCallback SelectionChanged;

        public void Init()
        {
            powerUpController = this;

            behaviors = new Dictionary<PUType, PUBehavior>
            {
                { PUType.DestroyPlank, new PUBehavior(PUType.DestroyPlank, true) },
                { PUType.AddExtraHole, new PUBehavior(PUType.AddExtraHole, false) },
                { PUType.RemoveScrew, new PUBehavior(PUType.RemoveScrew, true) },
            };
        }

        public static PUBehavior GetBehavior(PUType type)
        {
            PUBehavior behavior = null;
            if (powerUpController != null) powerUpController.behaviors.TryGetValue(type, out behavior);
            return behavior;
        }

        /// <summary>
        /// True when the power-up acted on the level. A power-up that needs a target is selected
        /// (or deselected when it already was) and acts later, on the clicked plank or screw.
        /// </summary>
        public static bool UsePowerUp(PUType type)
        {
            PUBehavior behavior = GetBehavior(type);
            if (behavior == null || !ScrewLevelController.IsRaycastEnabled) return false;

            if (behavior.NeedsTarget)
            {
                bool isSelected = !behavior.IsSelected;
                DeselectAll();
                behavior.IsSelected = isSelected;
                SelectionChanged?.Invoke();
                return false;
            }

            DeselectAll();
            SelectionChanged?.Invoke();

            bool isUsed = false;
            switch (type)
            {
                case PUType.AddExtraHole:
                    isUsed = ScrewLevelController.ActivateExtraHole();
                    break;
            }

            if (isUsed) Used?.Invoke(type);
            return isUsed;
        }

        /// <summary>
        /// Called with the clicked plank; true when the selected DestroyPlank took it.
        /// </summary>
        public static bool TryApplyToPlank(PlankBehavior plank)
        {
            PUBehavior behavior = GetBehavior(PUType.DestroyPlank);
            if (behavior == null || !behavior.IsSelected || !plank.IsOnBoard) return false;

            OnTargetUsed(behavior);
            ScrewLevelController.DestroyPlank(plank);
            return true;
        }

        /// <summary>
        /// Called with the clicked screw; true when the selected RemoveScrew took it.
        /// </summary>
        public static bool TryApplyToScrew(ScrewBehavior screw)
        {
            PUBehavior behavior = GetBehavior(PUType.RemoveScrew);
            if (behavior == null || !behavior.IsSelected) return false;

            OnTargetUsed(behavior);
            screw.UnscrewByPU();
            return true;
        }

        public static void ResetSelection()
        {
            if (powerUpController == null) return;

            DeselectAll();
            SelectionChanged?.Invoke();
        }

        private static void OnTargetUsed(PUBehavior behavior)
        {
            behavior.IsSelected = false;
            SelectionChanged?.Invoke();
            Used?.Invoke(behavior.PUType);
        }

        private static void DeselectAll()
        {
            foreach (PUBehavior behavior in powerUpController.behaviors.Values)
            {
                behavior.IsSelected = false;
            }
        }
    }

    public class PUBehavior
    {
        public PUType PUType { get; private set; }
        /// <summary>
        /// Acts on a plank or screw chosen after selecting it.
        /// </summary>
        public bool NeedsTarget { get; private set; }
        public bool IsSelected { get; set; }

        public PUBehavior(PUType type, bool needsTarget)
        {
            PUType = type;
            NeedsTarget = needsTarget;
        }
    }
}

using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class ScrewBehavior : MonoBehaviour, IClickableObject
    {
        private ScrewLevelController levelController;

        public Vector3 Position => transform.position;

        public BoardHoleBehavior Hole { get; private set; }
        public bool IsSelected { get; private set; }

        public void Init(ScrewLevelController levelController, BoardHoleBehavior hole)
        {
            this.levelController = levelController;
            PlaceInto(hole);
        }

        public void OnObjectClicked(Vector3 clickPosition)
        {
            levelController.OnScrewClicked(this);
        }

        public void SetSelected(bool isSelected)
        {
            IsSelected = isSelected;
        }

        /// <summary>
        /// Leaves the current hole and screws into the given one.
        /// </summary>
        public void PlaceInto(BoardHoleBehavior hole)
        {
            if (Hole != null) Hole.Screw = null;

            Hole = hole;
            hole.Screw = this;
            transform.position = hole.Position;
            IsSelected = false;
        }

        /// <summary>
        /// RemoveScrew power-up. Its animation ends with OnUnscrewPUAnimEnded (an animation event
        /// through ScrewAnimCallbackHandler); no animation plays here, so it ends at once.
        /// </summary>
        public void UnscrewByPU()
        {
            IsSelected = false;
            OnUnscrewPUAnimEnded();
        }

        public void OnUnscrewPUAnimEnded()
        {
            if (Hole != null) Hole.Screw = null;
            Hole = null;

            gameObject.SetActive(false);
            levelController.OnScrewRemoved(this);
        }
    }
}

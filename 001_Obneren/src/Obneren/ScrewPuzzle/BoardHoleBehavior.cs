using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    /// <summary>
    /// A hole of the board. It may hold one screw; clicking it while a screw is picked moves that
    /// screw here.
    /// </summary>
    public class BoardHoleBehavior : HoleBehavior
    {
        private ScrewLevelController levelController;

        public ScrewBehavior Screw { get; set; }

        public void Init(ScrewLevelController levelController)
        {
            this.levelController = levelController;
        }

        public void Activate()
        {
            gameObject.SetActive(true);
            IsActive = true;
        }

        public override void OnObjectClicked(Vector3 clickPosition)
        {
            levelController.OnHoleClicked(this);
        }

        public override void Discard()
        {
            IsActive = false;
            gameObject.SetActive(false);
        }
    }
}

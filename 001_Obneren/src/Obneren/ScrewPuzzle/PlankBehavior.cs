using System.Collections.Generic;
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    /// <summary>
    /// A plank held up by the screws in its holes. With none left it flies: it falls under gravity
    /// until it reaches the planks catcher, which disables it.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class PlankBehavior : MonoBehaviour, IClickableObject
    {
        private const float GRAVITY = 9.81f;

        private ScrewLevelController levelController;
        private PlanksCatcherBehavior catcher;
        private Collider2D plankCollider;
        private bool isFlying;
        private float fallSpeed;

        public Vector3 Position => transform.position;

        public PlankType PlankType { get; private set; }
        public List<BoardHoleBehavior> Holes { get; private set; }
        public List<BoardHoleBehavior> CoveredHoles { get; private set; }

        public bool IsBeingDisabled { get; private set; }

        /// <summary>
        /// Up on the board: neither flying nor gone.
        /// </summary>
        public bool IsOnBoard => !isFlying && !IsBeingDisabled;

        public bool IsHeld
        {
            get
            {
                foreach (BoardHoleBehavior hole in Holes)
                {
                    if (hole.Screw != null) return true;
                }

                return false;
            }
        }

        public void Init(ScrewLevelController levelController, PlanksCatcherBehavior catcher, PlankType plankType, List<BoardHoleBehavior> holes, List<BoardHoleBehavior> coveredHoles)
        {
            this.levelController = levelController;
            this.catcher = catcher;
            PlankType = plankType;
            Holes = holes;
            CoveredHoles = coveredHoles;
            plankCollider = GetComponent<Collider2D>();
        }

        public bool IsFlying()
        {
            return isFlying;
        }

        public bool Covers(BoardHoleBehavior hole)
        {
            return IsOnBoard && CoveredHoles.Contains(hole);
        }

        public void OnObjectClicked(Vector3 clickPosition)
        {
            levelController.OnPlankClicked(this);
        }

        /// <summary>
        /// Lets the plank go: the physics engine would pull it down; here Update does.
        /// </summary>
        public void Fly()
        {
            isFlying = true;
            fallSpeed = 0;
        }

        private void Update()
        {
            if (!isFlying || IsBeingDisabled) return;

            fallSpeed += GRAVITY * Time.deltaTime;
            Vector3 position = transform.position;
            position.y -= fallSpeed * Time.deltaTime;
            transform.position = position;

            // The plank reached the catcher's trigger: report the contact to it as the physics
            // engine does, through its OnTriggerEnter2D message.
            if (position.y <= catcher.transform.position.y)
            {
                catcher.gameObject.SendMessage("OnTriggerEnter2D", plankCollider);
            }
        }

        public void Disable()
        {
            IsBeingDisabled = true;
            gameObject.SetActive(false);

            levelController.OnPlankDisabled(this);
        }
    }
}

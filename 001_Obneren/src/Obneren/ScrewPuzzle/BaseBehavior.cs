/*
 * A clickable base object that caches its required 2D box collider in Awake, ignores clicks, and
 * is discarded by deactivating its GameObject.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class BaseBehavior : MonoBehaviour, IClickableObject
    {
        public Vector3 Position => transform.position;

        public BoxCollider2D BoxCollider { get; private set; }

        private void Awake()
        {
            BoxCollider = GetComponent<BoxCollider2D>();
        }


        public void OnObjectClicked(Vector3 clickPosition)
        {
        }

        public void Discard()
        {
            gameObject.SetActive(false);
        }
    }
}

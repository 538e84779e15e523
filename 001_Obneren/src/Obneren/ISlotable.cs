/*
 * Element that sits in slots, identified by a unique ID and with a separate visuals transform.
 * Submit moves take either a Transform or a raw position plus a scale, and dock shuffles take a
 * Transform; each reports through a callback. IsSameType compares elements for matching, and
 * MatchAnimation takes a delay.
 */
using UnityEngine;

namespace Obneren
{
    public interface ISlotable {

        public int UniqueElementID { get; }

        public Transform Transform { get; }
        public Transform VisualsTransform { get; }

        public void Clear();
        public void SubmitMove(Transform position, Vector3 scale, SimpleCallback onFinish);
        public void SubmitMove(Vector3 position, Vector3 scale, SimpleCallback onFinish);
        public void DockShuffleMove(Transform position, SimpleCallback onFinish);

        public void SetSortingOrder(int order);
        public bool IsSameType(ISlotable other);

        public void MatchAnimation(float delay);
    }
}

using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class SkinController : MonoBehaviour
    {
        /// <summary>
        /// Planks keep their default look: the skin store is not part of this game, so no skin is
        /// selected here.
        /// </summary>
        public void Init()
        {
        }
    }
}

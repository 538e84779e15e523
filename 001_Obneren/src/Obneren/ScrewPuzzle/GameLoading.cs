using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class GameLoading : MonoBehaviour
    {
        /// <summary>
        /// The game is loaded; the loading screen may go. This build has no loading screen, so
        /// there is nothing to hide.
        /// </summary>
        public static void MarkAsReadyToHide()
        {
        }
    }
}

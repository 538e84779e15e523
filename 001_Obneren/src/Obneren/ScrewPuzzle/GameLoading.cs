using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class GameLoading : MonoBehaviour
    {
        public static bool IsReadyToHide { get; private set; }

        /// <summary>
        /// The game is loaded; the loading screen may go.
        /// </summary>
        public static void MarkAsReadyToHide()
        {
            IsReadyToHide = true;
        }
    }
}

using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class FloatingTextController : MonoBehaviour
    {
        /// <summary>
        /// The play shows no effects in this build, so there is nothing to prepare.
        /// </summary>
        public void Init()
        {
        }
    }
}

using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class ScrewLevelController : MonoBehaviour
    {
    }
}

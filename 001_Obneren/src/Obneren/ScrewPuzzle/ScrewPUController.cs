using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class ScrewPUController : MonoBehaviour
    {
    }
}

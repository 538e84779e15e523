using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class PUUIController : MonoBehaviour
    {
    }
}

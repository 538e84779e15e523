using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class ScrewBehavior : MonoBehaviour
    {
    }
}

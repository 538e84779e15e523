using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class PlankBehavior : MonoBehaviour
    {
    }
}

using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class FloatingTextController : MonoBehaviour
    {
    }
}

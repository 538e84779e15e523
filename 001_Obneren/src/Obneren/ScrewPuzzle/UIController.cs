using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class UIController : MonoBehaviour
    {
    }
}

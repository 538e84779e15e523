using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class SkinController : MonoBehaviour
    {
    }
}

using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class AudioController : MonoBehaviour
    {
    }
}

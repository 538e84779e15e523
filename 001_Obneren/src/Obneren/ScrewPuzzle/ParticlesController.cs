using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class ParticlesController : MonoBehaviour
    {
    }
}

using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class GameLoading : MonoBehaviour
    {
    }
}

using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class UIMainMenu : MonoBehaviour
    {
    }
}

using UnityEngine;

public class GameController : MonoBehaviour
{
}

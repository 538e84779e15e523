using UnityEngine;

public class TigerMinesweeperGameManager : MonoBehaviour
{
}

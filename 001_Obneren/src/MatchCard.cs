using UnityEngine;

public class MatchCard : MonoBehaviour
{
}

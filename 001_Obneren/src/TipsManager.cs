using UnityEngine;

public class TipsManager : MonoBehaviour
{
}

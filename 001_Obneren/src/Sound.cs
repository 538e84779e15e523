using UnityEngine;

public class Sound : MonoBehaviour
{
}

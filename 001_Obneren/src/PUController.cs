using UnityEngine;

public class PUController : MonoBehaviour
{
}

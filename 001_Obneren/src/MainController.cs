using UnityEngine;

public class MainController : MonoBehaviour
{
}

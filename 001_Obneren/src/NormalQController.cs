using QFramework;
using UnityEngine;

public class NormalQController : MonoBehaviour, IController
{
}

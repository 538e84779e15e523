// Stand-in for ResolutionMagic's ResolutionManager: the camera zoom change event (previous size, new size).
using System;
using UnityEngine;

namespace ResolutionMagic
{
    public class ResolutionManager : MonoBehaviour
    {
        public static event Action<float, float> CameraZoomChanged;
    }
}

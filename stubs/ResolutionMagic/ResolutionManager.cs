// Stand-in for ResolutionMagic: skeleton.
namespace ResolutionMagic { public class ResolutionManager : UnityEngine.MonoBehaviour { } }

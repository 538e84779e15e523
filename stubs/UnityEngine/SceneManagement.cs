// Stand-in for UnityEngine.SceneManagement and UnityEngine.Serialization: skeleton.
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
namespace UnityEngine.Serialization { public class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string n) { } } }

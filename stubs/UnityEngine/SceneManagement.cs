// Stand-in for UnityEngine.SceneManagement.SceneManager and UnityEngine.Serialization (Unity engine API).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The stand-in has no scenes: the request is logged and nothing is loaded.</summary>
        public static void LoadScene(string sceneName)
        {
            Debug.Log("SceneManager.LoadScene(\"" + sceneName + "\"): no scenes in the stand-in, nothing loaded.");
        }
    }
}

namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; private set; }
    }
}

// Stand-in for UnityEngine.Object (Unity engine API): skeleton, filled by the engine stand-in.
namespace UnityEngine
{
    public class Object { public string name { get; set; } }
    public class GameObject : Object { }
    public class Component : Object { }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class Transform : Component { }
    public class RectTransform : Transform { }
    public class ScriptableObject : Object { }
    public class Sprite : Object { }
    public class Material : Object { }
    public class AudioClip : Object { }
    public class TextAsset : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class RuntimeAnimatorController : Object { }
    public class Coroutine { }
    public class SerializeField : System.Attribute { }
    public class HeaderAttribute : System.Attribute { public HeaderAttribute(string h) { } }
    public class HideInInspector : System.Attribute { }
    public class ContextMenu : System.Attribute { public ContextMenu(string n) { } }
    public class RequireComponent : System.Attribute { public RequireComponent(System.Type t) { } }
    public class CreateAssetMenuAttribute : System.Attribute { public string fileName; public string menuName; public int order; }
    public class RangeAttribute : System.Attribute { public RangeAttribute(float a, float b) { } }
    public class ExecuteAlways : System.Attribute { }
}

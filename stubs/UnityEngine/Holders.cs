// Stand-in for Unity's engine components (rendering, audio, physics holders): skeleton.
namespace UnityEngine
{
    public class Renderer : Component { }
    public class SpriteRenderer : Renderer { }
    public class Animator : Behaviour { }
    public class AudioSource : Behaviour { }
    public class Camera : Behaviour { }
    public class Canvas : Behaviour { }
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
    public class Rigidbody2D : Component { }
    public class Collision2D { }
}

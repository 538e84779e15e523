// Stand-in for UniWindowController (Kirurobo): skeleton.
namespace Kirurobo { public class UniWindowController : UnityEngine.MonoBehaviour { } public class UniWindowMoveHandle : UnityEngine.MonoBehaviour { } }

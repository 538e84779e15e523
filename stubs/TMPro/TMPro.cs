// Stand-in for TextMesh Pro (TMPro): skeleton.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic { }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}

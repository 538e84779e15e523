// Stand-in for TextMesh Pro (TMPro): text components keeping their text and colour.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    /// <summary>TextMesh Pro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>TextMesh Pro text in the world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}

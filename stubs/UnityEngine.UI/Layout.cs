// Stand-in for UnityEngine.UI.LayoutRebuilder (Unity UI): there is no layout pass here.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        // Layout groups place children by their drawn sizes; nothing is drawn, so there is nothing to rebuild.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

// Stand-in for UnityEngine.UI.LayoutRebuilder (Unity UI): forces a layout pass.
namespace UnityEngine.UI
{
    /// <summary>
    /// No layout component computes sizes here: a RectTransform keeps the size it was given, so
    /// a forced rebuild leaves it as it is.
    /// </summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

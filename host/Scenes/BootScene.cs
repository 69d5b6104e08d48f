using UnityEngine;

namespace GameHost
{
    /// <summary>
    /// The boot scene: CoreManager picks the language and SceneController loads the session and
    /// the menu; the controller's overlay covers the screen while levels load.
    /// </summary>
    public static class BootScene
    {
        public static void Build()
        {
            var overlayCanvas = UI.Canvas("OverlayCanvas");
            var overlay = UI.Panel("Overlay", overlayCanvas.transform, false).AddComponent<CanvasGroup>();
            overlay.alpha = 0f;
            overlay.GetComponent<UnityEngine.UI.Image>().color = new Color(0f, 0f, 0f, 1f);
            new GameObject("SceneController").AddComponent<SceneController>().Set("overlay", overlay);
            new GameObject("CoreManager").AddComponent<CoreManager>();
        }
    }
}

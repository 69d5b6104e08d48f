// Stand-in for UnityEngine.Input (Unity engine): mouse position and buttons fed by the host, and OnMouseEnter/OnMouseExit messages.
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] s_Pressed = new bool[3];
        static readonly bool[] s_Down = new bool[3];
        static GameObject s_Hovered;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button) => s_Down[button];

        /// <summary>Host feed: moves the mouse to a screen point (pixels, origin bottom-left).</summary>
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        /// <summary>Host feed: presses a mouse button; GetMouseButtonDown reports it during the next frame only.</summary>
        public static void PressMouseButton(int button) => s_Pressed[button] = true;

        /// <summary>Takes this frame's presses and sends OnMouseEnter/OnMouseExit to the collider under the mouse.</summary>
        internal static void BeginFrame()
        {
            for (int i = 0; i < s_Down.Length; i++) { s_Down[i] = s_Pressed[i]; s_Pressed[i] = false; }
            GameObject over = null;
            foreach (var cam in Camera.allCameras.OrderByDescending(c => c.depth))
            {
                if (!cam.pixelRect.Contains(mousePosition)) continue;
                if (Physics.Raycast(cam.ScreenPointToRay(mousePosition), out RaycastHit hit, cam.farClipPlane, cam.cullingMask))
                {
                    over = hit.collider.gameObject;
                    break;
                }
            }
            if (over == s_Hovered) return;
            var old = s_Hovered;
            s_Hovered = over;
            if (old != null) Send(old, "OnMouseExit");
            if (over != null) Send(over, "OnMouseEnter");
        }

        static void Send(GameObject go, string message)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) Engine.Invoke(mb, message);
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < s_Down.Length; i++) s_Down[i] = false;
        }

        internal static void Reset()
        {
            for (int i = 0; i < s_Down.Length; i++) s_Down[i] = s_Pressed[i] = false;
            s_Hovered = null;
            mousePosition = Vector3.zero;
        }
    }
}

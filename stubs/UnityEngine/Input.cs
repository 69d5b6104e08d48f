// Stand-in for UnityEngine.Input (Unity engine): mouse position and buttons fed by the host, and the OnMouse messages (Enter, Exit, Down, Drag, Up).
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] s_Pressed = new bool[3];
        static readonly bool[] s_Down = new bool[3];
        static bool s_Held, s_ReleasePending;
        static GameObject s_Hovered, s_PressedOn;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button) => s_Down[button];

        /// <summary>Host feed: moves the mouse to a screen point (pixels, origin bottom-left).</summary>
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        /// <summary>Host feed: presses a mouse button; GetMouseButtonDown reports it during the next frame only.</summary>
        public static void PressMouseButton(int button) => s_Pressed[button] = true;

        /// <summary>Host feed: presses the left button and keeps it held (OnMouseDown, then OnMouseDrag each frame) until ReleaseMouseButton.</summary>
        public static void HoldMouseButton() { s_Pressed[0] = true; s_Held = true; }

        /// <summary>Host feed: releases the held left button; OnMouseUp goes to the object it was pressed on.</summary>
        public static void ReleaseMouseButton() => s_ReleasePending = true;

        /// <summary>Takes this frame's presses and sends the OnMouse messages for the collider under the mouse.</summary>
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
            if (over != s_Hovered)
            {
                var old = s_Hovered;
                s_Hovered = over;
                if (old != null) Send(old, "OnMouseExit");
                if (over != null) Send(over, "OnMouseEnter");
            }
            if (s_Down[0])
            {
                s_PressedOn = over;
                if (over != null) Send(over, "OnMouseDown");
            }
            else if (s_Held && s_PressedOn != null && !s_ReleasePending) Send(s_PressedOn, "OnMouseDrag");
            if (s_ReleasePending || (!s_Held && s_Down[0]))
            {
                if (s_PressedOn != null) Send(s_PressedOn, "OnMouseUp");
                s_PressedOn = null;
                s_Held = s_ReleasePending = false;
            }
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
            s_Hovered = s_PressedOn = null;
            s_Held = s_ReleasePending = false;
            mousePosition = Vector3.zero;
        }
    }
}

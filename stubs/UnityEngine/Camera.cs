// Stand-in for UnityEngine.Camera, Canvas, CanvasGroup and RectTransformUtility (Unity engine): a pinhole/orthographic projection over Screen, screen-space canvases.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Looks along its local +z; screen pixels have their origin at the bottom-left.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));

        public static Camera[] allCameras
            => Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray();

        /// <summary>Pixels per world unit at a given depth in front of the camera.</summary>
        internal float PixelsPerUnit(float z)
            => orthographic ? Screen.height / (2f * orthographicSize) : Screen.height / (2f * z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2));

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float k = PixelsPerUnit(l.z);
            return new Vector3(Screen.width / 2f + l.x * k, Screen.height / 2f + l.y * k, l.z);
        }

        /// <summary>The world point at the screen point whose z is the depth in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float k = PixelsPerUnit(position.z);
            var l = new Vector3((position.x - Screen.width / 2f) / k, (position.y - Screen.height / 2f) / k, position.z);
            return transform.position + transform.rotation * l;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return orthographic ? new Ray(near, transform.forward) : new Ray(near, near - transform.position);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>A root screen-space canvas spans the screen in pixels: an overlay at the screen, a camera canvas at planeDistance before its camera.</summary>
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;

        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;

        public static void ForceUpdateCanvases() => UpdateCanvases();

        internal static void UpdateCanvases()
        {
            foreach (var c in Engine.Objects.Where(g => g.activeInHierarchy && g.transform.parent == null).SelectMany(g => g.GetComponents<Canvas>()))
                c.FitScreen();
            willRenderCanvases?.Invoke();
        }

        void FitScreen()
        {
            if (renderMode == RenderMode.WorldSpace || !(transform is RectTransform rt)) return;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.pivot = new Vector2(0.5f, 0.5f);
            var cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (cam == null)
            {
                rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                rt.localRotation = Quaternion.identity;
                rt.localScale = Vector3.one;
                return;
            }
            float s = 1f / cam.PixelsPerUnit(planeDistance);
            rt.localPosition = cam.transform.position + cam.transform.forward * planeDistance;
            rt.localRotation = cam.transform.rotation;
            rt.localScale = new Vector3(s, s, s);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>With no camera, world x/y are taken as pixels (overlay canvases).</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        /// <summary>The point of rect's plane under a screen point, in rect's local space; false if the camera ray misses the plane.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, 0);
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                if (!new Plane(rect.rotation * Vector3.forward, rect.position).Raycast(ray, out float d)) return false;
                world = ray.GetPoint(d);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

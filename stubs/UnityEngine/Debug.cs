// Stand-in for UnityEngine.Debug and Gizmos (Unity engine): log lines to standard output; drawing is a no-op.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Unity also logs a stack trace and offers context-object overloads; here it is one bare
        /// line.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Console.WriteLine("[Error] " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

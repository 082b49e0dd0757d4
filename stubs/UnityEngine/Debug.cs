// Stand-in for the Unity engine's log (UnityEngine.Debug): writes to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[Unity  :     Debug] {message}");

        public static void LogWarning(object message) => Console.WriteLine($"[Unity  :   Warning] {message}");

        public static void LogError(object message) => Console.WriteLine($"[Unity  :     Error] {message}");

        // Lines and rays are drawn in the editor's scene view, which the stand-in has not.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}

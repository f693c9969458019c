// Engine stand-in (not Unity's code): the log, printed to standard output; lines drawn for the
// editor are not drawn.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write("", message); }

        /// <summary>
        /// The context is dropped here; in Unity it ties the log entry to that object in the
        /// editor's console.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }

        public static void LogWarning(object message) { Write("Warning: ", message); }

        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }

        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogError(object message, Object context) { Write("Error: ", message); }

        public static void LogException(Exception exception) { Write("Exception: ", exception); }

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        static void Write(string kind, object message)
        {
            Console.Out.WriteLine(kind + (message == null ? "Null" : message.ToString()));
            Console.Out.Flush();
        }
    }
}

// Stand-in for Unity's Debug: logs go to standard output; the drawing helpers draw nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // Every message logged, for whoever listens (the host prints them).
        public static event Action<string, LogType> MessageLogged;

        private static void Write(string message, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            if (MessageLogged != null) MessageLogged(message, type);
        }

        public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Log); }
        /// <summary>
        /// The context object is dropped; Unity uses it to point at that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write(exception.ToString(), LogType.Exception); }

        /// <summary>
        /// The drawing calls are empty; Unity draws these lines in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
}

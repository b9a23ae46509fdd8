// Stand-in for UnityEngine.Debug (Unity is not available here): messages go to standard output and to
// the player log (Application.consoleLogPath), and to Application.logMessageReceived. Drawing is a no-op.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum LogOption { None = 0, NoStacktrace = 1 }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        /// <summary>Logs without a stack trace when logOptions says so (this stand-in writes no stack trace for a message anyway).</summary>
        public static void LogFormat(LogType logType, LogOption logOptions, Object context, string format, params object[] args) => Write(logType, string.Format(format, args), context);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception, null);
        public static void LogAssertion(object message) => Write(LogType.Assert, message, null);
        /// <summary>
        /// Does nothing here; in the Unity editor it pauses play mode.
        /// </summary>
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }

        static void Write(LogType type, object message, Object context)
        {
            string text = message is Exception e ? $"{e.GetType().Name}: {e.Message}" : message?.ToString() ?? "Null";
            string stack = message is Exception ex ? ex.StackTrace ?? "" : "";
            string line = type == LogType.Log ? text : $"{type}: {text}";
            Console.WriteLine(line);
            Application.WriteLog(line + (stack.Length > 0 ? Environment.NewLine + stack : ""));
            Application.RaiseLog(text, stack, type);
        }
    }
}

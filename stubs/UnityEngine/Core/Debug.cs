// Stand-in for Unity: Debug writes log lines to Console.Out ("Warning: " / "Error: " prefixes), keeps them in
// EngineHost.LogHistory and raises Application.logMessageReceived. DrawLine/DrawRay/Break draw or stop nothing.
// isDebugBuild is false unless the host sets it (EngineHost.SetDebugBuild).
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public partial class Debug
    {
        static readonly object s_Lock = new object();

        public static bool isDebugBuild { get; internal set; }

        static string Str(object message) => message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);
        static string Fmt(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);

        internal static void Write(LogType type, string message, string stackTrace = "")
        {
            string line;
            switch (type)
            {
                case LogType.Warning: line = "Warning: " + message; break;
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception: line = "Error: " + message; break;
                default: line = message; break;
            }
            lock (s_Lock)
            {
                Console.Out.WriteLine(line);
                EngineHost.RecordLog(type, line);
            }
            Application.RaiseLog(message, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, Str(message));
        /// <summary>
        /// The context object is ignored here, as in every overload that takes one; in the Unity
        /// Editor it is the object pinged when the console entry is selected.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, Str(message));
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, Fmt(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, Fmt(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message));
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Str(message));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, Fmt(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, Fmt(format, args));
        public static void LogError(object message) => Write(LogType.Error, Str(message));
        public static void LogError(object message, Object context) => Write(LogType.Error, Str(message));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, Fmt(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, Fmt(format, args));
        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            EngineHost.RecordException(exception);
            Write(LogType.Exception, exception == null ? "Null" : exception.GetType().FullName + ": " + exception.Message,
                exception?.StackTrace ?? "");
        }

        public static void LogAssertion(object message) => Write(LogType.Assert, Str(message));

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message)); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, Str(message)); }

        /// <summary>
        /// Unity draws this line in the Scene view, and in the Game view when gizmos are on, for
        /// the given duration; here the color, duration and depth-test arguments have no effect at
        /// all.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void Break() { }
    }
}

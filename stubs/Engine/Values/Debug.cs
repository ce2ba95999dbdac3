// Stand-in for UnityEngine.Debug: the console.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Not in Unity: silences Log and LogWarning here, but never errors.
        /// </summary>
        public static bool Quiet;

        static string Text(object message) => message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);

        public static void Log(object message) { if (!Quiet) Console.WriteLine(Text(message)); }
        public static void LogWarning(object message) { if (!Quiet) Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}

// Stand-in for Unity's Debug: the log calls print to standard output (unless Debug.unityLogger.logEnabled is
// switched off).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        static void Write(string prefix, object message)
        {
            string text = message is null ? "Null" : message.ToString();
            if (unityLogger.logEnabled) Console.Out.WriteLine(prefix + text);
        }

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => LogError(message);
        // the same exception thrown again from the same place (say, every frame) is printed once
        static readonly System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>();
        public static void LogException(Exception exception)
        {
            if (seen.Add(exception.ToString())) Write("Exception: ", exception);
        }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }
}

// Stand-in for the Unity engine (UnityEngine.Debug, ILogger, Logger, LogType): the log, written to the console.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has Assert = 1, missing here.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; }
        internal Logger() { logEnabled = true; }

        public void Log(LogType logType, object message)
        {
            if (!logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(logType == LogType.Log ? text : logType + ": " + text);
            Application.RaiseLog(text, logType == LogType.Exception ? text : "", logType);
        }
        public void LogException(Exception exception) { Log(LogType.Exception, exception); }
    }

    public class Debug
    {
        static readonly Logger s_Logger = new Logger();
        public static ILogger unityLogger { get { return s_Logger; } }
        // A release build unless the setting UNITY_DEBUG_BUILD is "1" or "true".
        public static bool isDebugBuild
        {
            get { string v = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD"); return v == "1" || v == "true"; }
        }
        internal static void Reset() { s_Logger.logEnabled = true; }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        /// <summary>
        /// The context is ignored here; Unity links the message to it.
        /// </summary>
        public static void Log(object message, Object context) { s_Logger.Log(LogType.Log, message); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { s_Logger.Log(LogType.Warning, message); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception); }
    }
}

// Stand-in for the Unity engine (UnityEngine.Application): the app's platform, paths and settings; OpenURL and Quit are recorded.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }

        // Settings: UNITY_PERSISTENT_DATA_PATH (default: a folder under the system temp dir).
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The game is an Android build.
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get { return Setting("UNITY_APP_IDENTIFIER", "com.DefaultCompany.Game"); } }

        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        // Nothing is opened: the URL is recorded in EngineHost.openedURLs.
        public static void OpenURL(string url) { EngineHost.openedURLs.Add(url); }
        public static void Quit() { EngineHost.quitRequested = true; }
    }
}

// Stand-in for the Unity engine (UnityEngine.Application and its enums): the app's platform, paths and settings; OpenURL and Quit are recorded.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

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
        public static string dataPath { get { return AppContext.BaseDirectory; } }

        // The game is an Android build.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get { return Setting("UNITY_APP_IDENTIFIER", "com.DefaultCompany.Game"); } }
        public static string version { get { return Setting("UNITY_APP_VERSION", "1.0"); } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get; internal set; }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }

        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        internal static void Reset()
        {
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            runInBackground = false;
        }
        static Application() { Reset(); }

        // Nothing is opened: the URL is recorded in EngineHost.openedURLs.
        public static void OpenURL(string url) { EngineHost.openedURLs.Add(url); }
        public static void Quit() { EngineHost.quitRequested = true; }
    }
}

// Stand-in for UnityEngine's Application and Debug (Unity engine is not available here): paths, version,
// reachability, Quit; Debug writes to standard error and feeds logMessageReceivedThreaded.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Portuguese = 28, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;
        internal static void Raise(string msg, LogType type)
        {
            try { logMessageReceivedThreaded?.Invoke(msg, "", type); } catch (Exception) { }
        }
        internal static void ClearLog() { logMessageReceivedThreaded = null; }

        /// <summary>
        /// This is always "1.0", while Unity gives the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        /// <summary>
        /// Platform, running state, language and reachability are fixed here (a Linux player that
        /// is always playing, English, reachable over a local network). Unity reads these from the
        /// device and the editor.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        // GAME_DATA, else a "save" folder beside the program; made on first use, as Unity's always exists.
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(AppContext.BaseDirectory, "save");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// This only logs the address. Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Engine.Quit(); }
    }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string s = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(type == LogType.Log ? s : type + ": " + s);
            Application.Raise(s, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
    }
}

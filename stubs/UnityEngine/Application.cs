// Stand-in for UnityEngine.Application (Unity is not available here). The data folder (persistentDataPath,
// consoleLogPath, PlayerPrefs) is the launch argument "-datapath DIR", else the environment variable
// SELSAREX_DATA, else "SelsarexData" under the working folder. Quit ends the engine loop. The window has focus
// until Engine.SetFocus(false) (the user switched to another window).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, LinuxPlayer = 13, OSXPlayer = 1, WindowsEditor = 7 }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34, Japanese = 22, Unknown = 42 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }
    public enum ApplicationSandboxType { Unknown, NotSandboxed, Sandboxed, SandboxBroken }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum StackTraceLogType { None, ScriptOnly, Full }

    public static class Application
    {
        static string dataFolder;
        static StreamWriter logWriter;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused { get; private set; } = true;
        public static bool isMobilePlatform => false;
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0";
        public static string productName => "Selsarex";
        public static string companyName => "Selsarex";
        public static string unityVersion => "2022.3 (stand-in)";
        public static string identifier => "com." + companyName + "." + productName;
        public static string absoluteURL => "";
        public static string buildGUID => "";
        public static string cloudProjectId => "";
        public static string installerName => "";
        public static ApplicationInstallMode installMode => ApplicationInstallMode.DeveloperBuild;
        public static ApplicationSandboxType sandboxType => ApplicationSandboxType.NotSandboxed;
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static StackTraceLogType stackTraceLogType { get; set; } = StackTraceLogType.ScriptOnly;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        /// <summary>
        /// This is true even when the player was not launched with the -batchmode argument, which
        /// is what makes it true in Unity.
        /// </summary>
        public static bool isBatchMode => true;
        public static bool isConsolePlatform => false;
        public static bool isPlayer => true;
        public static bool isShowingSplashScreen => false;
        public static bool isLoadingLevel => false;
        public static int streamedBytes => 0;
        public static int levelCount => SceneManagement.SceneManager.sceneCountInBuildSettings;
        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        /// <summary>
        /// This is always LinuxPlayer, whatever the machine, where Unity reports the platform the
        /// player actually runs on. systemLanguage below is likewise fixed at English rather than
        /// read from the operating system.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Selsarex_Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath => DataFolder;
        public static string temporaryCachePath => Path.Combine(DataFolder, "Temp");
        public static string consoleLogPath => Path.Combine(DataFolder, "Player.log");

        internal static string DataFolder
        {
            get
            {
                if (dataFolder != null) return dataFolder;
                var args = Environment.GetCommandLineArgs();
                int i = Array.FindIndex(args, a => a.Equals("-datapath", StringComparison.OrdinalIgnoreCase));
                string dir = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("SELSAREX_DATA");
                dataFolder = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "SelsarexData" : dir);
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
        }

        internal static void Init()
        {
            logWriter?.Dispose();
            logWriter = new StreamWriter(new FileStream(consoleLogPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
        }
        internal static void WriteLog(string line) { lock (typeof(Application)) logWriter?.WriteLine(line); }
        internal static void RaiseLog(string text, string stack, LogType type)
        {
            logMessageReceived?.Invoke(text, stack, type);
        }

        /// <summary>The player's window gains or loses focus: isFocused changes, the running MonoBehaviours get OnApplicationFocus.</summary>
        internal static void SetFocus(bool focused)
        {
            if (isFocused == focused) return;
            isFocused = focused;
            foreach (var mb in Engine.Running()) Engine.Message(mb, "OnApplicationFocus", focused);
        }

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (Engine.QuitRequested) return;
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>(true)) Engine.Message(mb, "OnApplicationQuit", null);
            Engine.QuitRequested = true;
            Environment.ExitCode = exitCode;
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The address is only printed to standard output. Unity hands it to the system's browser
        /// or URL handler instead.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine($"[Application.OpenURL] {url}");
    }
}

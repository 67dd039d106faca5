// Stand-in for Unity: Application - isPlaying true, isEditor false, platform LinuxPlayer,
// the data folders (persistentDataPath from UNITY_PERSISTENT_DATA_PATH or a temp folder), OpenURL prints
// "OpenURL: <url>" and records it in EngineHost.OpenedUrls, Quit sends OnApplicationQuit and records the request
// (EngineHost.QuitRequested); nothing is opened or closed for real.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, NaCl = 12, FlashPlayer = 15,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, MetroPlayerX86 = 18, WSAPlayerX86 = 18,
        MetroPlayerX64 = 19, WSAPlayerX64 = 19, MetroPlayerARM = 20, WSAPlayerARM = 20, WP8Player = 21,
        BlackBerryPlayer = 22, TizenPlayer = 23, PSP2 = 24, PS4 = 25, PSM = 26, XboxOne = 27, SamsungTVPlayer = 28,
        WiiU = 30, tvOS = 31, Switch = 32, Lumin = 33, Stadia = 34
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Unknown = 42, Hungarian = 18
    }

    public partial class Application
    {
        internal static RuntimePlatform s_Platform = RuntimePlatform.LinuxPlayer;
        internal static string s_PersistentOverride;
        static bool s_CancelQuit;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        public static bool isPlaying => true;
        public static bool isEditor => false;
        /// <summary>
        /// Always true in this stub, while Unity reports whether the player window currently has
        /// focus.
        /// </summary>
        public static bool isFocused => true;
        public static RuntimePlatform platform => s_Platform;
        /// <summary>
        /// Fixed at English here unless set internally, whereas Unity reads the language of the
        /// operating system.
        /// </summary>
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// version, productName and companyName are fixed placeholders in this stub, while Unity
        /// takes them from the Player Settings of the build.
        /// </summary>
        public static string version { get; internal set; } = "1.0";
        public static string productName { get; internal set; } = "Product";
        public static string companyName { get; internal set; } = "Company";

        /// <summary>
        /// Unity's Linux player gives the folder named after the executable with _Data appended;
        /// this stub uses a Data folder under the app's base directory.
        /// </summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static string persistentDataPath
        {
            get
            {
                string p = s_PersistentOverride;
                if (string.IsNullOrEmpty(p)) p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-standin", companyName, productName);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string p = Path.Combine(Path.GetTempPath(), "unity-standin-cache", companyName, productName);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
            EngineHost.OpenedUrls.Add(url);
        }

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            s_CancelQuit = false;
            Lifecycle.SendToAllBehaviours("OnApplicationQuit", null);
            if (s_CancelQuit) return;
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            EngineHost.QuitRequested = true;
            EngineHost.ExitCode = exitCode;
        }

        [Obsolete] public static void CancelQuit() { s_CancelQuit = true; }

        internal static void Reset()
        {
            s_Platform = RuntimePlatform.LinuxPlayer;
            s_CancelQuit = false;
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            quitting = null;
            runInBackground = false;
            targetFrameRate = -1;
            systemLanguage = SystemLanguage.English;
        }
    }
}

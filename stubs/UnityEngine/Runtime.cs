// Stand-in for Unity's Time, Debug, Application, PlayerPrefs, Screen, SystemInfo and Input. Time is
// simulated (a fixed step per frame); PlayerPrefs live in a file of the data folder; the data
// folder comes from the setting GAME_DATA_DIR; the project folder is the one holding src/Game.csproj.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float now, unscaledNow;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// smoothDeltaTime is just deltaTime here, with no smoothing over recent frames as Unity
        /// does.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float time => now;
        /// <summary>
        /// fixedTime is the scaled time of the last frame here, not a count of whole fixed steps as
        /// in Unity.
        /// </summary>
        public static float fixedTime => now;
        public static float unscaledTime => unscaledNow;
        /// <summary>
        /// realtimeSinceStartup follows the simulated unscaled clock, not the wall clock as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup => unscaledNow;
        public static float timeSinceLevelLoad => now - levelLoadedAt;
        public static int frameCount { get; private set; }
        /// <summary>
        /// maximumDeltaTime is never applied in Advance, so a large step is not clamped as Unity
        /// clamps deltaTime.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.33f;
        static float levelLoadedAt;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            now += deltaTime;
            unscaledNow += step;
        }

        internal static void LevelLoaded() => levelLoadedAt = now;
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        public static ILogger unityLogger { get; } = new Logger();
        public static event Action<string> OnLog;

        /// <summary>
        /// Write prints and raises OnLog but never raises Application.logMessageReceived, which
        /// Unity raises for every Debug.Log call.
        /// </summary>
        static void Write(string prefix, object message)
        {
            string text = prefix + (message ?? "Null");
            Console.WriteLine(text);
            OnLog?.Invoke(text);
        }

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);
        public static void LogAssertion(object message) => Write("Assertion: ", message);
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Portuguese = 28, Spanish = 34, Thai = 36, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        static string dataRoot;

        public static string DataRoot
        {
            get
            {
                if (dataRoot == null)
                {
                    dataRoot = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    if (string.IsNullOrEmpty(dataRoot)) dataRoot = Path.Combine(Path.GetTempPath(), "game-data");
                    Directory.CreateDirectory(dataRoot);
                }
                return dataRoot;
            }
        }

        public static string SourceRoot
        {
            get
            {
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return Path.Combine(d.FullName, "src");
                return Path.Combine(Directory.GetCurrentDirectory(), "src");
            }
        }

        static string Sub(string name) { string p = Path.Combine(DataRoot, name); Directory.CreateDirectory(p); return p; }

        public static string persistentDataPath => Sub("persistent");
        public static string temporaryCachePath => Sub("cache");
        public static string dataPath => SourceRoot;
        public static string streamingAssetsPath => Path.Combine(SourceRoot, "StreamingAssets");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static string version { get; set; } = "1.0.0";
        public static string identifier => "com.game.player";
        public static string bundleIdentifier => identifier;
        public static string productName => "Game";
        public static string companyName => "Game";
        public static string unityVersion => "2019.4.0f1";
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        public static event Action<string, string, LogType> logMessageReceived;
        public static event Action<bool> focusChanged;
        public static event Action quitting;

        /// <summary>URLs the game asked to open; the start prints them.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        public static bool QuitRequested;

        /// <summary>
        /// OpenURL only records and logs the URL; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("[OpenURL] " + url); }

        /// <summary>
        /// Quit only sets QuitRequested and raises quitting, and the process keeps running, where
        /// Unity ends the player.
        /// </summary>
        public static void Quit() { QuitRequested = true; quitting?.Invoke(); }

        /// <summary>
        /// The exit code is dropped here; Unity passes it on as the process's exit code.
        /// </summary>
        public static void Quit(int exitCode) => Quit();

        public static bool HasUserAuthorization(UserAuthorization mode) => granted.Contains(mode);

        static readonly HashSet<UserAuthorization> granted = new HashSet<UserAuthorization>();

        /// <summary>
        /// No prompt is shown: the operation finishes at once, and the mode is granted only when
        /// GAME_CAMERA_ALLOWED is "1", while Unity asks the user.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            if (Environment.GetEnvironmentVariable("GAME_CAMERA_ALLOWED") == "1") granted.Add(mode);
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(Application.DataRoot, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Reload();
                return values;
            }
        }

        internal static void Reload()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            var stored = JsonConvert.DeserializeObject<Dictionary<string, KeyValuePair<string, string>>>(File.ReadAllText(FilePath));
            foreach (var kv in stored)
                values[kv.Key] = kv.Value.Key == "int" ? int.Parse(kv.Value.Value) :
                                 kv.Value.Key == "float" ? float.Parse(kv.Value.Value, System.Globalization.CultureInfo.InvariantCulture) : (object)kv.Value.Value;
        }

        public static void Save()
        {
            var stored = Values.ToDictionary(kv => kv.Key, kv => new KeyValuePair<string, string>(
                kv.Value is int ? "int" : kv.Value is float ? "float" : "string",
                kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString()));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(stored, Formatting.Indented));
        }

        /// <summary>
        /// Each Set writes the whole file straight away; Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        /// <summary>
        /// dpi is always 160 and safeArea is always the full screen here, unlike a real device.
        /// </summary>
        public static float dpi => 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "device-" + Environment.MachineName;
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => "Linux " + Environment.OSVersion.Version;
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "None";
        public static int processorCount => Environment.ProcessorCount;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
    }
}

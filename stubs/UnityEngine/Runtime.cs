// Stand-in for the game engine's runtime services (UnityEngine): Time, host-fed Input, Application
// (persistentDataPath from the UNITY_PERSISTENT_DATA_PATH setting, LoadLevel through the host's builders),
// Screen, SystemInfo, Debug (the game's log) and PlayerPrefs kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float deltaTime_;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float fixedTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// timeSinceLevelLoad equals total scaled time here because loading a level does not reset
        /// it, unlike Unity, which counts from the last level load.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// BeginFrame never caps a frame's delta at maximumDeltaTime, unlike Unity, which clamps
        /// deltaTime to it.
        /// </summary>
        public static float maximumDeltaTime = 0.3333333f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : deltaTime_;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// smoothDeltaTime here is the raw scaled delta of the last frame, with none of the
        /// smoothing over frames that Unity applies.
        /// </summary>
        public static float smoothDeltaTime => deltaTime_;

        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime_ = dt * timeScale;
            time += deltaTime_;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }
        internal static void Reset()
        {
            deltaTime_ = 0; time = 0; fixedTime = 0; unscaledTime = 0; realtimeSinceStartup = 0; frameCount = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition, rawPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
    }

    /// Input that the host feeds: keys pressed for one frame or held, axes by name, touchList.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        static readonly List<Touch> touchList = new List<Touch>();
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        public static bool multiTouchEnabled = true;
        public static string[] joystickNames = new string[0];

        // ---- the host's side ----
        public static void PressKey(KeyCode k) { held.Add(k); down.Add(k); }
        public static void ReleaseKey(KeyCode k) { if (held.Remove(k)) up.Add(k); }
        public static void SetAxis(string name, float value) => axes[name] = Mathf.Clamp(value, -1f, 1f);
        public static void TouchAt(int fingerId, Vector2 pos)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) touchList.Add(new Touch { fingerId = fingerId, position = pos, rawPosition = pos, phase = TouchPhase.Began, tapCount = 1 });
            else
            {
                Touch t = touchList[i];
                t.deltaPosition = pos - t.position;
                t.position = pos;
                t.phase = TouchPhase.Moved;
                touchList[i] = t;
            }
        }
        public static void ReleaseTouch(int fingerId)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            Touch t = touchList[i]; t.phase = TouchPhase.Ended; touchList[i] = t;
        }
        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; }
                touchList[i] = t;
            }
        }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); touchList.Clear(); joystickNames = new string[0]; }

        // ---- the game's side ----
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        /// <summary>
        /// Key names are parsed as KeyCode member names, ignoring case, so an unknown name gives
        /// false instead of throwing as in Unity, and Unity's names such as "left shift" do not
        /// match.
        /// </summary>
        public static bool GetKey(string k) => Enum.TryParse(k, true, out KeyCode c) && GetKey(c);
        public static bool GetKeyDown(string k) => Enum.TryParse(k, true, out KeyCode c) && GetKeyDown(c);
        public static bool GetButton(string b) => axes.TryGetValue(b, out float v) && v != 0;
        /// <summary>
        /// GetButtonDown stays true for every frame the named value is nonzero in this stub, unlike
        /// Unity, which reports only the frame the button went down.
        /// </summary>
        public static bool GetButtonDown(string b) => GetButton(b);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        /// <summary>
        /// An axis the host never set reads 0 here, where Unity throws for an axis that is not set
        /// up. GetAxis and GetAxisRaw both give the host's clamped value with no smoothing.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int i) => touchList[i];
        public static bool anyKey => held.Count > 0 || touchList.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static string[] GetJoystickNames() => joystickNames;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum SystemLanguage { English = 10 }

    public static class Application
    {
        /// The setting that chooses the folder of persistentDataPath.
        public const string DataPathSetting = "UNITY_PERSISTENT_DATA_PATH";
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version = "1.0";
        public static string productName = "Simulator";
        public static string identifier = "com.simulator";
        public static string unityVersion = "5.6";
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static bool isEditor => false;
        /// <summary>
        /// Fixed true whatever platform is set to, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static bool isMobilePlatform => true;
        public static bool isPlaying => true;
        /// The URLs the game asked to open, in order.
        public static readonly List<string> openedUrls = new List<string>();
        public static event Action<string, string, LogType> logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable(DataPathSetting);
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "simulator-data");
                Directory.CreateDirectory(p);
                return p.Replace('\\', '/').TrimEnd('/');
            }
        }
        public static string dataPath => AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/');
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string temporaryCachePath => Path.GetTempPath().Replace('\\', '/').TrimEnd('/');
        public static int loadedLevel => EngineHost.loadedLevel;
        /// <summary>
        /// The level name is the index as text, unlike Unity, which gives the scene's name.
        /// </summary>
        public static string loadedLevelName => EngineHost.loadedLevel.ToString();

        public static void LoadLevel(int index) => EngineHost.RequestLevel(index);
        public static void LoadLevel(string name) => EngineHost.RequestLevel(name);
        /// <summary>
        /// Only records and logs the URL; nothing is opened, unlike Unity, which hands it to the
        /// system.
        /// </summary>
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Saves PlayerPrefs and raises a flag for the host instead of ending the process as Unity
        /// does.
        /// </summary>
        public static void Quit() { PlayerPrefs.Save(); EngineHost.quitRequested = true; }
        internal static void Logged(string msg, string stack, LogType t) => logMessageReceived?.Invoke(msg, stack, t);
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public struct Resolution { public int width, height, refreshRate; }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static float dpi = 160f;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout;
        public static bool fullScreen = true;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in device";
        public static string deviceName => Environment.MachineName;
        /// <summary>
        /// The same fixed value for every run and machine, unlike Unity's per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => "0";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS (stand-in) " + Environment.OSVersion.VersionString;
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
        public static int processorCount => Environment.ProcessorCount;
    }

    /// <summary>
    /// GetQualityLevel always gives 0 and SetQualityLevel ignores its argument, unlike Unity, which
    /// switches and reports the quality level.
    /// </summary>
    public static class QualitySettings { public static int vSyncCount; public static int antiAliasing; public static int GetQualityLevel() => 0; public static void SetQualityLevel(int l) { } }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// The game's log: each line goes to the console (when echo is on) and to the last lines kept for the host.
    public static class Debug
    {
        public static bool echo = true;
        public static readonly List<string> lines = new List<string>();
        static void Write(string s, LogType t)
        {
            lock (lines) { lines.Add(s); if (lines.Count > 5000) lines.RemoveRange(0, 1000); }
            if (echo) Console.WriteLine(s);
            Application.Logged(s, "", t);
        }
        public static void Log(object message) => Write(message?.ToString() ?? "Null", LogType.Log);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(message?.ToString(), LogType.Warning);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(message?.ToString(), LogType.Error);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Write(e.ToString(), LogType.Exception);
        /// <summary>
        /// The DrawLine and DrawRay overloads draw nothing here, unlike Unity, which shows the
        /// lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
        public static bool isDebugBuild => true;
    }

    /// Settings kept in "playerprefs.txt" under persistentDataPath: one "type key=value" a line.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!System.IO.File.Exists(File)) return values;
                foreach (string line in System.IO.File.ReadAllLines(File))
                {
                    int sp = line.IndexOf(' '), eq = line.IndexOf('=');
                    if (sp < 0 || eq < sp) continue;
                    string type = line.Substring(0, sp), key = Unescape(line.Substring(sp + 1, eq - sp - 1)), v = Unescape(line.Substring(eq + 1));
                    values[key] = type == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : type == "i" ? (object)int.Parse(v) : v;
                }
                return values;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e");
        static string Unescape(string s) => s.Replace("\\e", "=").Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\\\", "\\");

        internal static void Reload() => values = null;

        public static void SetFloat(string key, float v) { lock (typeof(PlayerPrefs)) Values[key] = v; }
        public static void SetInt(string key, int v) { lock (typeof(PlayerPrefs)) Values[key] = v; }
        public static void SetString(string key, string v) { lock (typeof(PlayerPrefs)) Values[key] = v ?? ""; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float def) { lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out object v) && v is float f ? f : def; }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int def) { lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out object v) && v is int i ? i : def; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string def) { lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out object v) && v is string s ? s : def; }
        public static bool HasKey(string key) { lock (typeof(PlayerPrefs)) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (typeof(PlayerPrefs)) Values.Remove(key); }
        public static void DeleteAll() { lock (typeof(PlayerPrefs)) Values.Clear(); }
        public static void Save()
        {
            lock (typeof(PlayerPrefs))
            {
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                System.IO.File.WriteAllLines(File, Values.Select(kv =>
                    (kv.Value is float f ? "f " + Escape(kv.Key) + "=" + f.ToString("R", inv)
                    : kv.Value is int i ? "i " + Escape(kv.Key) + "=" + i
                    : "s " + Escape(kv.Key) + "=" + Escape((string)kv.Value))));
            }
        }
    }
}

// Stand-in for the Unity engine's runtime services (time, scenes, resources, coroutines' yields, logging, input, GPS,
// immediate GUI, gizmos) plus EngineHost, the stand-in's own API through which a host builds scenes and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LogEntry
    {
        public LogType type;
        public string message;
        public override string ToString() { return type + ": " + message; }
    }

    public struct DrawnLine
    {
        public Vector3 start, end;
        public Color color;
        public bool gizmo;
    }

    public struct GuiLabel
    {
        public Rect position;
        public string text;
        public Color color;
    }

    /// <summary>The host's side of the engine stand-in: it does what Unity's player does for the game.</summary>
    public static class EngineHost
    {
        public static readonly List<LogEntry> Logs = new List<LogEntry>();
        public static readonly List<DrawnLine> Lines = new List<DrawnLine>();
        /// <summary>The labels drawn by OnGUI in the last frame.</summary>
        public static readonly List<GuiLabel> GuiLabels = new List<GuiLabel>();
        /// <summary>Set to print errors and exceptions to the console as they are logged.</summary>
        public static bool EchoErrors;
        /// <summary>Raised by Reset, so stand-ins with static state can clear it.</summary>
        public static event Action Resetting;

        public static void Reset()
        {
            World.Reset();
            Logs.Clear();
            Lines.Clear();
            GuiLabels.Clear();
            Input.Reset();
            RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            Gizmos.color = Color.white;
            Resetting?.Invoke();
        }

        public static void Step(float deltaTime) { World.Step(deltaTime); }

        public static void Step(float deltaTime, int frames)
        {
            for (int i = 0; i < frames; i++) World.Step(deltaTime);
        }

        public static void RegisterScene(string name, Action build) { World.builders[name] = build; }

        /// <summary>Loads a registered scene at once, as the player does with the first scene.</summary>
        public static void LoadScene(string name) { World.LoadNow(name); }

        /// <summary>Builds a prefab: objects made inside build lie outside every scene until instantiated.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            bool was = World.buildingPrefab;
            World.buildingPrefab = true;
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally { World.buildingPrefab = was; }
        }

        public static void RegisterResource(string path, Object asset) { World.resources[path] = asset; }
        public static void PressKey(KeyCode key) { Input.Press(key); }

        internal static void Log(LogType type, string message)
        {
            Logs.Add(new LogEntry { type = type, message = message });
            if (EchoErrors && (type == LogType.Error || type == LogType.Exception)) Console.Error.WriteLine(type + ": " + message);
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return World.deltaTime * timeScale; } }
        public static float unscaledDeltaTime { get { return World.deltaTime; } }
        public static float time { get { return (float)World.time; } }
        public static int frameCount { get { return World.frameCount; } }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        /// <summary>
        /// This is fixed at true here, unlike Unity, where it is false while the editor is not in
        /// play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double resumeAt = -1;
        internal Coroutine waitFor;
        internal bool done;
        internal int lastFrame;
    }

    public static class Resources
    {
        /// <summary>
        /// Only assets handed to EngineHost.RegisterResource can be found here, rather than assets
        /// from Resources folders as in Unity; a path that was not registered gives null, as a
        /// missing asset does in Unity.
        /// </summary>
        public static Object Load(string path) { return World.resources.TryGetValue(path, out var o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Log(LogType.Log, message?.ToString()); }
        /// <summary>
        /// The context is ignored here; in Unity it only links the console entry to that object, so
        /// the logged text is the same.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { EngineHost.Log(LogType.Warning, message?.ToString()); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { EngineHost.Log(LogType.Error, message?.ToString()); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { EngineHost.Log(LogType.Exception, exception.ToString()); }

        public static void DrawLine(Vector3 start, Vector3 end) { DrawLine(start, end, Color.white); }
        /// <summary>
        /// The duration is ignored here and the line is only recorded in EngineHost.Lines, unlike
        /// Unity, which keeps a line with a positive duration on screen for that many seconds.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
            EngineHost.Lines.Add(new DrawnLine { start = start, end = end, color = color });
        }
        public static void DrawRay(Vector3 start, Vector3 dir) { DrawRay(start, dir, Color.white); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { DrawLine(start, start + dir, color); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { EngineHost.Lines.Add(new DrawnLine { start = from, end = to, color = color, gizmo = true }); }
        public static void DrawRay(Vector3 from, Vector3 direction) { DrawLine(from, from + direction); }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        /// <summary>
        /// Only GUI.contentColor is recorded as the label's colour here, unlike Unity, which also
        /// tints the text by GUI.color.
        /// </summary>
        public static void Label(Rect position, string text) { EngineHost.GuiLabels.Add(new GuiLabel { position = position, text = text, color = contentColor }); }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class Input
    {
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();
        public static LocationService location { get; private set; } = new LocationService();

        internal static void Press(KeyCode key) { next.Add(key); }
        internal static void NextFrame()
        {
            down = next;
            next = new HashSet<KeyCode>();
        }
        internal static void Reset()
        {
            down.Clear();
            next.Clear();
            location = new LocationService();
        }

        /// <summary>True in the frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public LocationInfo(float latitude, float longitude, float altitude = 0f, float horizontalAccuracy = 5f, double timestamp = 0)
        {
            this.latitude = latitude;
            this.longitude = longitude;
            this.altitude = altitude;
            this.horizontalAccuracy = horizontalAccuracy;
            this.timestamp = timestamp;
        }

        public float latitude { get; }
        public float longitude { get; }
        public float altitude { get; }
        public float horizontalAccuracy { get; }
        public double timestamp { get; }
    }

    /// <summary>The device's GPS: the host sets whether it is enabled, the status Start() leads to and the fix.</summary>
    public class LocationService
    {
        public bool isEnabledByUser { get; set; } = true;
        public LocationServiceStatus statusAfterStart { get; set; } = LocationServiceStatus.Running;
        public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get; set; }

        /// <summary>
        /// The status changes at once here, unlike Unity, where a started service reports
        /// Initializing and reaches Running or Failed only in later frames.
        /// </summary>
        public void Start() { status = isEnabledByUser ? statusAfterStart : LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.ToArray(); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(World.activeScene); }

        /// <summary>As in Unity, the scene is swapped at the end of the current frame (or at the start of the next one).</summary>
        public static void LoadScene(string sceneName) { World.pendingLoad = sceneName; }
    }
}

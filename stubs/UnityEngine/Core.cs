// Stand-in for the game engine's static services (UnityEngine): Time, Input, Application and its
// scene loading, Screen, PlayerPrefs (in memory) and Debug (standard output).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDeltaTime, fixedAccumulator;
        internal static bool inFixedStep;
        public static float time { get; internal set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        internal static void Reset() { time = frameDeltaTime = fixedAccumulator = unscaledDeltaTime = realtimeSinceStartup = 0; timeScale = 1; }
    }

    public enum KeyCode { Escape }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        internal static bool pointer, pointerPrev;
        internal static Vector2 pointerPos;
        internal static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static Collider2D mouseTarget;
        static bool down, up;

        public static Vector3 mousePosition => pointerPos;
        /// <summary>
        /// Only button 0, the pointer, is ever pressed here; other buttons read false, where Unity
        /// reports the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && pointer;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// The pointer passes as a single touch with fingerId 0, also in the frame it is released;
        /// in Unity a mouse yields no touches.
        /// </summary>
        public static Touch[] touches => pointer || up
            ? new[] { new Touch { fingerId = 0, position = pointerPos } }
            : new Touch[0];
        public static int touchCount => touches.Length;

        internal static void Reset() { pointer = pointerPrev = down = up = false; keysNext.Clear(); keys.Clear(); mouseTarget = null; }

        internal static void BeginFrame()
        {
            down = pointer && !pointerPrev;
            up = !pointer && pointerPrev;
            pointerPrev = pointer;
            keys = new HashSet<KeyCode>(keysNext);
            keysNext.Clear();
        }

        /// <summary>OnMouseDown, OnMouseDrag and OnMouseUp to the scripts of the collider under the pointer.</summary>
        internal static void SendMouseEvents()
        {
            if (down)
            {
                mouseTarget = Physics2D.UnderScreenPoint(pointerPos);
                if (mouseTarget) Runtime.Send(mouseTarget.gameObject, "OnMouseDown", null, true);
            }
            else if (pointer && mouseTarget) Runtime.Send(mouseTarget.gameObject, "OnMouseDrag", null, true);
            if (up && mouseTarget)
            {
                Runtime.Send(mouseTarget.gameObject, "OnMouseUp", null, true);
                mouseTarget = null;
            }
        }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        int frames;
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        /// <summary>Loading takes a few frames; true once the scene is to be switched.</summary>
        internal bool Advance() { frames++; progress = Mathf.Min(0.9f, frames * 0.3f); return frames > 3; }
        internal void Finish() { progress = 1; isDone = true; }
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        public static string loadedLevelName => Runtime.loadedLevel;
        public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        internal static bool quitRequested;

        /// <summary>The scene is switched at the end of the frame.</summary>
        public static void LoadLevel(string name) => Runtime.pendingLoad = name;
        public static AsyncOperation LoadLevelAsync(string name) => Runtime.pendingAsync = new AsyncOperation { scene = name };
        /// <summary>
        /// Only logs the URL here; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        /// <summary>
        /// Only records the request, which Host.Run checks to stop running frames; a Unity player
        /// would exit.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, unlike Unity, which reports the device's actual
        /// screen size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Saved values, kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
    }

    public static class Debug
    {
        internal static readonly List<string> log = new List<string>();
        internal static readonly List<Exception> exceptions = new List<Exception>();
        internal static Action<string> sink = Console.WriteLine;

        static void Write(string line) { log.Add(line); sink?.Invoke(line); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception exception) { exceptions.Add(exception); Write("Exception: " + exception); }
        /// <summary>Draws nothing: there is no renderer.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}

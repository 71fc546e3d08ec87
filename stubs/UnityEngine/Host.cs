// The host side of the engine stand-in: what the engine's editor and player do around the game's
// scripts. The example and the tests use it to register scenes, make prefabs, run frames and
// deliver input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Seconds of real time per frame.</summary>
        public const float FrameTime = 0.02f;

        public static IReadOnlyList<string> Log => Debug.log;
        public static IReadOnlyList<Exception> Exceptions => Debug.exceptions;
        public static bool QuitRequested => Application.quitRequested;
        public static IReadOnlyDictionary<string, object> Prefs => PlayerPrefs.values;

        /// <summary>Where the log lines go besides Log (standard output unless set).</summary>
        public static Action<string> LogSink { set => Debug.sink = value; }

        /// <summary>A fresh engine: no objects, scenes, saved values, input or elapsed time.</summary>
        public static void Reset(int seed = 1)
        {
            Runtime.Reset();
            Runtime.scenes.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Debug.log.Clear();
            Debug.exceptions.Clear();
            Application.quitRequested = false;
            Application.platform = RuntimePlatform.Android;
            Social.Reset();
            Physics2D.Reset();
            Random.rng = new System.Random(seed);
        }

        public static void RegisterScene(string name, Action build) => Runtime.scenes[name] = build;

        /// <summary>Objects made by build are a prefab: outside any scene, with no lifecycle.</summary>
        public static T Prefab<T>(Func<T> build)
        {
            Runtime.buildingPrefab++;
            try { return build(); }
            finally { Runtime.buildingPrefab--; }
        }

        /// <summary>Loads a scene at once, as the player does with the first one.</summary>
        public static void LoadScene(string name) => Runtime.LoadNow(name);

        public static string SceneName => Runtime.loadedLevel;

        public static void Frame() => Runtime.Frame(FrameTime);

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f && !Application.quitRequested; t += FrameTime) Frame();
        }

        public static RuntimePlatform Platform { set => Application.platform = value; }

        // ---- input ----
        public static void PointerDown(Vector2 screen) { Input.pointer = true; Input.pointerPos = screen; }
        public static void PointerMove(Vector2 screen) => Input.pointerPos = screen;
        public static void PointerUp() => Input.pointer = false;
        public static void PressKey(KeyCode key) => Input.keysNext.Add(key);

        /// <summary>The scene's objects, roots in order, each followed by its children.</summary>
        public static IEnumerable<GameObject> Objects() => Runtime.SceneObjects();
    }
}

// Stand-in for the Unity engine's services, which cannot be had here: time, input, logging, saved
// data (PlayerPrefs in a plain key=value file), Resources, scenes, audio, analytics and ads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// deltaTime here is always 1/30 of a second, unlike Unity, where it is the measured length of
    /// the last frame.
    /// </summary>
    public static class Time
    {
        /// <summary>Fixed frame step.</summary>
        public static float deltaTime => 1f / 30f;
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad => time - Engine.levelLoadTime;
    }

    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public Touch(Vector2 position, Vector2 deltaPosition) { this.position = position; this.deltaPosition = deltaPosition; }
    }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) => Engine.keysUp.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && Engine.mouseHeld;
        public static int touchCount => Engine.touches.Count;
        public static Touch GetTouch(int index) => Engine.touches[index];
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString());
        public static void LogWarning(object message) => Engine.Log("Warning: " + message);
        public static void LogError(object message) => Engine.Log("Error: " + message);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
    }

    public static class Application
    {
        /// <summary>
        /// Only logs the address here; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Engine.Log("OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        /// <summary>The file: PLAYERPREFS_PATH, else playerprefs.txt in the working folder.</summary>
        public static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt";
        static Dictionary<string, string> values;
        static string loadedFrom;
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null && loadedFrom == Path) return values;
                loadedFrom = Path;
                values = new Dictionary<string, string>();
                if (File.Exists(loadedFrom))
                    foreach (var line in File.ReadAllLines(loadedFrom))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                return values;
            }
        }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static void SetString(string key, string value) => Values[key] = value;
        public static void Save() => File.WriteAllLines(Values == null ? Path : loadedFrom, Values.Select(kv => kv.Key + "=" + kv.Value));
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.prefabs.TryGetValue(path, out var o) ? o : null;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public int timesPlayed { get; private set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Plays no sound here, unlike Unity: it only counts the call and sets isPlaying.
        /// </summary>
        public void Play() { timesPlayed++; isPlaying = true; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Builds the scene in the next frame, runs its Awakes, then reports isDone.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.LoadAsync(sceneName);
        /// <summary>Destroys that scene's objects at once.</summary>
        public static bool UnloadScene(string sceneName) { Engine.Unload(sceneName); return true; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            // Only logs the event here; Unity sends it to its analytics service.
            Engine.Log("Analytics: " + customEventName + (eventData == null ? "" : " {" + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value)) + "}"));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    /// <summary>No ad service here: never ready, unless a test's own call makes it ready.</summary>
    public static class Advertisement
    {
        static ShowResult? testResult;
        /// <summary>For tests only: the next video is ready and ends with this result.</summary>
        public static void ReadyForTest(ShowResult result) => testResult = result;
        public static bool IsReady(string placementId) => testResult != null;
        public static void Show(string placementId, ShowOptions options)
        {
            if (testResult is ShowResult r) { testResult = null; options?.resultCallback?.Invoke(r); }
        }
    }
}

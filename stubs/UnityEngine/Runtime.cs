// Stand-in for Unity's runtime services (UnityEngine): Time, Input, Screen, Application, Debug, PlayerPrefs, scenes, Camera, Canvas.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Returns the same value as time in this stub, unlike Unity, where it is real elapsed time
        /// that time scale does not affect.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch? sTouch;
        internal static bool sPendingDown, sPendingUp;
        internal static Vector2 sPendingPosition;
        internal static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            if (sPendingDown)
                sTouch = new Touch { position = sPendingPosition, phase = TouchPhase.Began };
            else if (sTouch.HasValue)
            {
                var t = sTouch.Value;
                t.phase = sPendingUp ? TouchPhase.Ended : (t.position == sPendingPosition ? TouchPhase.Stationary : TouchPhase.Moved);
                t.position = sPendingPosition;
                sTouch = t;
            }
            sPendingDown = sPendingUp = false;
        }

        internal static void EndFrame()
        {
            if (sTouch.HasValue && sTouch.Value.phase == TouchPhase.Ended) sTouch = null;
            sKeysDown.Clear();
        }

        /// <summary>
        /// There is at most one touch in this stub, while Unity reports every finger on the screen.
        /// </summary>
        public static int touchCount { get { return sTouch.HasValue ? 1 : 0; } }
        public static Touch[] touches { get { return sTouch.HasValue ? new[] { sTouch.Value } : new Touch[0]; } }
        public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 here, unlike Unity, which reports the real screen
        /// size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Application
    {
        /// <summary>
        /// This is always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string identifier { get; set; } = "com.example.bubbleshooter";
        public static string persistentDataPath
        {
            get { return PlayerPrefs.sDirectory ?? string.Empty; }
            // Setting the path loads PlayerPrefs from that folder, whereas in Unity this property
            // is read-only.
            set { PlayerPrefs.Open(value); }
        }
        /// <summary>
        /// OpenURL and Quit only log in this stub, where Unity opens the URL and ends the player.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public interface ILogger { bool logEnabled { get; set; } }

    public static class Debug
    {
        class Logger : ILogger { public bool logEnabled { get; set; } = true; }
        public static ILogger unityLogger { get; } = new Logger();

        static void Write(string line, bool error)
        {
            if (!unityLogger.logEnabled) return;
            Host.Log.Add(line);
            if (error) Host.Errors.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write(message?.ToString() ?? "Null", false); }
        public static void LogError(object message) { Write("Error: " + message, true); }
        public static void LogException(Exception exception) { Write("Exception: " + exception, true); }
    }

    /// Kept in PlayerPrefs.json under Application.persistentDataPath, in memory while that is unset.
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> sValues = new Dictionary<string, JsonElement>();
        internal static string sDirectory;

        internal static void Open(string directory)
        {
            sDirectory = directory;
            var file = FilePath();
            sValues = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                : new Dictionary<string, JsonElement>();
        }
        internal static void Reset() { sDirectory = null; sValues.Clear(); }
        static string FilePath() { return Path.Combine(sDirectory, "PlayerPrefs.json"); }

        /// <summary>
        /// Each set writes the whole file straight away once a folder is open, whereas Unity keeps
        /// changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, object value)
        {
            sValues[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return sValues.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return sValues.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { return sValues.ContainsKey(key); }
        public static void DeleteKey(string key) { sValues.Remove(key); Save(); }
        public static void Save()
        {
            if (sDirectory == null) return;
            Directory.CreateDirectory(sDirectory);
            File.WriteAllText(FilePath(), JsonSerializer.Serialize(sValues));
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                return Engine.SceneObjects(typeof(Camera), false).Cast<Camera>()
                    .FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float unitsPerPixel = orthographicSize * 2f / Screen.height;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// The scene loads at the end of the frame: every root not kept by DontDestroyOnLoad goes, then the scene's builder runs.
        public static void LoadScene(string sceneName) { Engine.sPendingScene = sceneName; }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.sPendingScene = sceneName;
            return new AsyncOperation();
        }
    }
}

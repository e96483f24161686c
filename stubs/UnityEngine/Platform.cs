// Stand-in for the engine's platform services: Time, Input, Debug, Application, PlayerPrefs, Screen,
// SystemInfo and Handheld. What a user would see or hear is printed through Engine.Print.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; } = 1f / 60f;
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = 1f / 60f;
            // Every frame lasts exactly one sixtieth of a second here, so deltaTime is always
            // timeScale / 60, unlike Unity, which measures the real time since the last frame.
            deltaTime = timeScale / 60f;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void ResetState()
        {
            deltaTime = 0;
            time = 0;
            timeSinceLevelLoad = 0;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static readonly List<Action> queued = new List<Action>();
        static bool mouseHeld, mousePressedNow, mouseReleasedNow;
        static GameObject mouseTarget;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        /// <summary>A finger touches the screen at this pixel in the next frame.</summary>
        public static void QueueTouch(Vector2 position) =>
            queued.Add(() => touches.Add(new Touch { fingerId = 0, position = position, phase = TouchPhase.Began }));

        /// <summary>The key is released in the next frame.</summary>
        public static void QueueKeyUp(KeyCode key) => queued.Add(() => keysUp.Add(key));

        /// <summary>Runs an action at the start of the next frame, with the input of that frame.</summary>
        public static void QueueAction(Action action) => queued.Add(action);

        /// <summary>The mouse is at this pixel in the next frame, its button held or not; null keeps the button as it is.</summary>
        public static void QueueMouse(Vector2 position, bool? heldOrKept) => queued.Add(() =>
        {
            bool held = heldOrKept ?? mouseHeld;
            mousePosition = position;
            if (held && !mouseHeld) mousePressedNow = true;
            if (!held && mouseHeld) mouseReleasedNow = true;
            mouseHeld = held;
        });

        /// <summary>
        /// Input comes only from the Queue calls, run here at the start of the frame, and never
        /// from a device as in Unity.
        /// </summary>
        internal static void BeginFrame()
        {
            var actions = queued.ToList();
            queued.Clear();
            foreach (var a in actions)
            {
                try { a(); } catch (Exception e) { Engine.Report(e); }
            }
        }

        internal static void SendMouseEvents()
        {
            if (mousePressedNow)
            {
                var cam = Camera.main;
                // Only 2D colliders under the main camera are tested, while Unity also raycasts
                // against 3D colliders.
                mouseTarget = cam == null ? null : Physics2D.OverlapPoint(cam.ScreenToWorldPoint(mousePosition))?.gameObject;
                if (mouseTarget != null) Engine.SendToObject(mouseTarget, "OnMouseDown");
            }
            else if (mouseHeld && mouseTarget)
            {
                Engine.SendToObject(mouseTarget, "OnMouseDrag");
            }
            if (mouseReleasedNow && mouseTarget)
            {
                Engine.SendToObject(mouseTarget, "OnMouseUp");
                mouseTarget = null;
            }
        }

        internal static void EndFrame()
        {
            touches.Clear();
            keysUp.Clear();
            mousePressedNow = mouseReleasedNow = false;
            UnityEngine.EventSystems.EventSystem.ClearPointer();
        }

        internal static void ResetState()
        {
            touches.Clear();
            keysUp.Clear();
            queued.Clear();
            mouseHeld = mousePressedNow = mouseReleasedNow = false;
            mouseTarget = null;
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print("log: " + message);
        public static void LogError(object message) => Engine.Print("error: " + message);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The folder in PERSISTENT_DATA_PATH, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity picks a fixed folder for each platform and reads no environment variable.
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "wire-game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Nothing is opened and the address is only printed, unlike Unity, which opens it in the
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("url: " + url);

        public static void Quit()
        {
            Engine.Print("quit");
            // Only a flag is set, while Unity closes the player.
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Kept in the file PlayerPrefs.txt of the data folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                var path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        foreach (var line in File.ReadAllLines(path))
                        {
                            int i = line.IndexOf('=');
                            if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(CultureInfo.InvariantCulture);
            // The whole file is rewritten on every change, while Unity writes its prefs to disk
            // only on Save or on quit.
            File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value));
        }

        internal static void ResetState()
        {
            values = null;
            loadedFrom = null;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size and dpi are fixed, unlike Unity, which reports those of the real display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420f;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed text, while Unity reports the model of the device it runs on.
        /// </summary>
        public static string deviceModel => "Stand-in Android phone";
    }

    public static class Handheld
    {
        public static void Vibrate() => Engine.Print("vibrate");
        /// <summary>
        /// Does nothing, unlike Unity, which hides the activity indicator on the phone.
        /// </summary>
        public static void StopActivityIndicator() { }
    }
}

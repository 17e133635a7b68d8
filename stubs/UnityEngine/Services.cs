// Stand-in for Unity's player services: Time (simulated), Application and Screen as an Android phone (1080x1920 at
// 440 dpi, unless ALMOST_THERE_SCREEN says another WIDTHxHEIGHT, e.g. 1080x2340),
// SystemInfo, Debug (printed), PlayerPrefs (saved to a file in the data folder), Resources (text assets shipped in
// the output's Resources folder) and Input (fed by the example through StandIn.Engine's input calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static float timeField, unscaledTimeField, fixedTimeField, deltaTimeField, unscaledDeltaTimeField;
        internal static int frameCountField;
        internal static bool inFixedStep;
        static float scale = 1f;

        public static float time { get { return inFixedStep ? fixedTimeField : timeField; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : deltaTimeField; } }
        public static float unscaledTime { get { return unscaledTimeField; } }
        public static float unscaledDeltaTime { get { return unscaledDeltaTimeField; } }
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get { return frameCountField; } }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
    }

    public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Fixed values in this stub: platform is always Android, isEditor false and reachability
        /// local network, whereas Unity reports the running device.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate = 60;
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>
        /// Only prints in this stub; Unity opens the link.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("[App] OpenURL " + url); }

        public static void Quit()
        {
            // Unity ends the player; this stub only prints and sets Engine.QuitRequested.
            Engine.Print("[App] Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        static readonly string[] size = (Environment.GetEnvironmentVariable("ALMOST_THERE_SCREEN") ?? "1080x1920").Split('x');
        static int w = int.Parse(size[0], CultureInfo.InvariantCulture), h = int.Parse(size[1], CultureInfo.InvariantCulture);
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static float dpi { get { return 440f; } }

        /// <summary>
        /// The fullscreen argument is ignored in this stub.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            w = width;
            h = height;
            Engine.Print("[Screen] resolution " + width + "x" + height);
        }
    }

    public static class SystemInfo
    {
        static string id;
        /// <summary>
        /// Fixed at 50 here, whatever the host.
        /// </summary>
        public static int graphicsShaderLevel { get { return 50; } }

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                {
                    // Unlike Unity's device id, this one is the lowercase hex SHA-1 of a prefix
                    // plus /etc/machine-id, or the machine name where that file is missing, so it
                    // stays the same on one host.
                    string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                    var hash = SHA1.HashData(Encoding.UTF8.GetBytes("almost-there:" + seed));
                    id = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return id;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Engine.Print("Warning: " + message); }
        public static void LogError(object message) { Engine.Print("Error: " + message); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t"); }
        static string Unescape(string s) { return s.Replace("\\t", "\t").Replace("\\n", "\n").Replace("\\\\", "\\"); }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Every Set writes the whole file at once, whereas Unity keeps changes in memory until
            // Save or a normal quit.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }

        static string Get(string key, char type)
        {
            return Values.TryGetValue(key, out var v) && v.Length >= 2 && v[0] == type ? v.Substring(2) : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            var v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }

    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (var ext in new[] { ".txt", ".bytes", ".json", ".csv", "" })
            {
                var file = Path.Combine(dir, path + ext);
                // Whatever type is asked for, this stub only returns text files as a TextAsset,
                // trying .txt, .bytes, .json, .csv, then no extension.
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = path };
            }
            return null;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304
    }

    public static class Input
    {
        static List<KeyCode> down = new List<KeyCode>();
        static List<KeyCode> held = new List<KeyCode>();
        static List<Touch> touchList = new List<Touch>();

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal") return (Held(KeyCode.RightArrow, KeyCode.D) ? 1 : 0) - (Held(KeyCode.LeftArrow, KeyCode.A) ? 1 : 0);
            if (axisName == "Vertical") return (Held(KeyCode.UpArrow, KeyCode.W) ? 1 : 0) - (Held(KeyCode.DownArrow, KeyCode.S) ? 1 : 0);
            return 0;
        }

        static bool Held(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b); }

        /// <summary>Driver: the key is down for the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            down.Add(key);
            held.Add(key);
        }

        /// <summary>Driver: one finger at screen pixel (x, y); Began, Moved and Ended last one frame, then it rests.</summary>
        public static void SetTouch(TouchPhase phase, Vector2 position)
        {
            var previous = touchList.Count > 0 ? touchList[0].position : position;
            touchList.Clear();
            touchList.Add(new Touch
            {
                position = position,
                deltaPosition = phase == TouchPhase.Began ? Vector2.zero : position - previous,
                deltaTime = Engine.FrameTime,
                phase = phase
            });
        }

        internal static void EndFrame()
        {
            down.Clear();
            // Held keys are cleared too, so GetKey and anyKey are true only in the frame after
            // PressKey, unlike Unity, where they stay true until the key is released.
            held.Clear();
            if (touchList.Count == 0) return;
            var t = touchList[0];
            if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { touchList.Clear(); return; }
            t.phase = TouchPhase.Stationary;
            t.deltaPosition = Vector2.zero;
            touchList[0] = t;
        }
    }
}

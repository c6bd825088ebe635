// Stand-in for the engine's device services (not the real engine): time, input, screen, application,
// player prefs in a file, resources the host registers, log, random, and a local social platform.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, realNow;
        public static float time => (float)now;
        public static float realtimeSinceStartup => (float)realNow;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

    public static class Input
    {
        static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }
        public static void SetMouseButton(int button, bool isDown) => Set(button, isDown);
        public static void SetKey(KeyCode key, bool isDown) => Set(1000 + (int)key, isDown);
        static void Set(int id, bool d) { if (d ? held.Add(id) : held.Remove(id)) (d ? down : up).Add(id); }
        public static bool GetMouseButton(int button) => held.Contains(button);
        public static bool GetMouseButtonDown(int button) => down.Contains(button);
        public static bool GetMouseButtonUp(int button) => up.Contains(button);
        public static bool GetKey(KeyCode key) => held.Contains(1000 + (int)key);
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Clear() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, whereas Unity reports the real window or display
        /// size.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }

    public static class Application
    {
        static string path;
        public static string loadedLevelName { get; internal set; } = "";
        public static void LoadLevel(string name) => EngineHost.QueueLoad(name);
        public static void LoadLevel(int index) => EngineHost.QueueLoad(index);
        /// <summary>
        /// Only prints the address in this stub; Unity opens it in the browser or the app that
        /// handles it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static string persistentDataPath
        {
            get { if (path == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "EngineStandIn"); return path; }
            // Unity's persistentDataPath can only be read; this stub also lets it be set, creating
            // the folder and reloading the prefs from it.
            set { path = value; Directory.CreateDirectory(value); PlayerPrefs.Load(); }
        }
    }

    public static class PlayerPrefs
    {
        // One line a key: type (i), key and value, tab-separated and escaped.
        static Dictionary<string, int> prefs;
        static Dictionary<string, int> P { get { if (prefs == null) Load(); return prefs; } }
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        internal static void Load()
        {
            prefs = new Dictionary<string, int>();
            if (File.Exists(FilePath))
                foreach (var p in Array.ConvertAll(File.ReadAllLines(FilePath), l => Array.ConvertAll(l.Split('\t'), Uri.UnescapeDataString)))
                    if (p.Length == 3) prefs[p[1]] = int.Parse(p[2], inv);
        }
        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in P)
                lines.Add("i\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value.ToString(inv)));
            File.WriteAllLines(FilePath, lines);
        }
        /// <summary>
        /// Every SetInt writes the file at once in this stub, whereas Unity keeps changes in memory
        /// until Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value) { P[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => P.TryGetValue(key, out var v) ? v : defaultValue;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) => assets[path] = asset;
        /// <summary>
        /// Finds only assets passed to Register, not those in Unity's Resources folders.
        /// </summary>
        public static Object Load(string path) => assets.TryGetValue(path, out var a) && a ? a : null;
        public static T Load<T>(string path) where T : Object
        {
            var a = Load(path);
            if (a is T t) return t;
            if (a is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent<T>();
            return a is Component c && typeof(T) == typeof(GameObject) ? c.gameObject as T : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Random
    {
        static uint s0, s1, s2, s3;
        static Random() { seed = Environment.TickCount; }
        // A xorshift128 generator: reseeding gives the same sequence again.
        public static int seed
        {
            get => (int)s0;
            set { s0 = (uint)value; s1 = s0 * 1812433253u + 1; s2 = s1 * 1812433253u + 1; s3 = s2 * 1812433253u + 1; }
        }
        static uint Next() { uint t = s0 ^ (s0 << 11); s0 = s1; s1 = s2; s2 = s3; return s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8); }
        public static float value => (Next() & 0x7FFFFF) / 8388607f;
        public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() % (uint)(max - min));
        public static float Range(float min, float max) => min + (max - min) * value;
        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
    }

    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
        }
        static LocalUser user = new LocalUser();
        static readonly Dictionary<string, long> best = new Dictionary<string, long>();
        public static ILocalUser localUser => user;
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!best.TryGetValue(board, out var b) || score > b) best[board] = score;
            callback(true);
        }
        public static long BestScore(string board) => best.TryGetValue(board, out var b) ? b : 0;
        internal static void Reset() { best.Clear(); user = new LocalUser(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

// Stand-in for Unity 4.6's Time, Screen, Resolution, QualitySettings, Application, Resources, Debug and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace UnityEngine
{
    public sealed class Time
    {
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime, realtimeSinceStartup, fixedTime;
        public static int frameCount;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        static float _timeScale = 1f;
        public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0f, value); } }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0f;
            frameCount = 0; fixedDeltaTime = 0.02f; _timeScale = 1f;
        }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            deltaTime = Math.Min(dt, maximumDeltaTime) * _timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public sealed class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static float dpi { get; internal set; }
        public static bool showCursor { get; set; }
        public static Resolution[] resolutions { get; internal set; }
        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
        // the player keeps the screen it last ran with under these keys of the PlayerPrefs
        const string keyWidth = "Screenmanager Resolution Width", keyHeight = "Screenmanager Resolution Height", keyFullScreen = "Screenmanager Is Fullscreen mode";
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The new size is visible at once here; Unity applies a resolution switch only when
            // the current frame ends.
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
            PlayerPrefs.SetInt(keyWidth, width); PlayerPrefs.SetInt(keyHeight, height); PlayerPrefs.SetInt(keyFullScreen, fullscreen ? 1 : 0);
        }
        // a start: as the player last ran, at the first start full screen at the display's native (largest) resolution
        internal static void Reset()
        {
            // dpi is fixed at 96 and the resolution list below is fixed, whatever the display;
            // Unity reads both from the display, with dpi 0 when it cannot tell.
            dpi = 96f; showCursor = true;
            int[,] sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
            resolutions = new Resolution[sizes.GetLength(0)];
            for (int i = 0; i < resolutions.Length; i++) resolutions[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 };
            width = PlayerPrefs.GetInt(keyWidth, resolutions[resolutions.Length - 1].width);
            height = PlayerPrefs.GetInt(keyHeight, resolutions[resolutions.Length - 1].height);
            fullScreen = PlayerPrefs.GetInt(keyFullScreen, 1) == 1;
        }
    }

    public enum ColorSpace { Gamma = 0, Linear = 1 }
    public sealed class QualitySettings
    {
        public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static readonly int[] levelVSync = { 0, 0, 1, 1, 1, 1 }, levelAntiAliasing = { 0, 0, 0, 0, 2, 2 };
        static int level;
        /// <summary>
        /// Always Gamma here; Unity reports the color space chosen in the player settings.
        /// </summary>
        public static ColorSpace activeColorSpace { get { return ColorSpace.Gamma; } }
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        /// <summary>
        /// applyExpensiveChanges is ignored, so anti-aliasing always changes; Unity skips expensive
        /// changes such as anti-aliasing when it is false.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
            vSyncCount = levelVSync[level];
            antiAliasing = levelAntiAliasing[level];
        }
        internal static void Reset() { SetQualityLevel(names.Length - 1); }
    }

    public sealed class Application
    {
        public static bool isLoadingLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; } = -1;
        public static void LoadLevel(string name)
        {
            if (!Host.scenes.Exists(s => s.Key == name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.levelToLoad = name;
            isLoadingLevel = true;
        }
        public static void Quit()
        {
            if (Host.quitRequested) return;
            Host.quitRequested = true;
            Engine.Quit();
            PlayerPrefs.Save();
        }
    }

    public sealed class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir) || Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length == 0) return null;
            // Returns a new empty object of the asked type (Texture2D when Object is asked), named
            // after the file, without reading the file; Unity returns the asset's loaded content.
            Object o = (Object)Activator.CreateInstance(systemTypeInstance == typeof(Object) ? typeof(Texture2D) : systemTypeInstance, true);
            o.name = Path.GetFileName(path);
            return o;
        }
    }

    public sealed class Debug
    {
        public static void Log(object message) { Console.WriteLine("[Debug] " + message); }
        public static void LogError(object message) { Host.errors.Add(message + ""); Console.Error.WriteLine("[Error] " + message); }
        /// <summary>
        /// Draws nothing; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    // Kept in memory; Save() writes them to the file named by UNITY_PLAYERPREFS (else PlayerPrefs.txt), read back at first use.
    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string File { get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt"; } }
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (System.IO.File.Exists(File))
                    foreach (string line in System.IO.File.ReadAllLines(File))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                        prefs[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
                    }
                return prefs;
            }
        }
        internal static void Reload() { prefs = null; }
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (var kv in Prefs)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                lines.Add(t + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(v));
            }
            System.IO.File.WriteAllLines(File, lines);
        }
        static T Get<T>(string key, T defaultValue) { object v; return Prefs.TryGetValue(key, out v) && v is T t ? t : defaultValue; }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { Prefs.Remove(key); }
    }
}

// Stand-in for Unity's Application, Screen and PlayerPrefs (Unity can't run here): settings from ProjectSettings.json, prefs in prefs.json.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static JObject _settings;
        static string _dataPath;

        // Called by EngineHost.Reset/Boot: forget the read settings and data path (read again on next use).
        public static void ResetSettings()
        {
            _settings = null;
            _dataPath = null;
            isFocused = true;
            targetFrameRate = -1;
        }

        static string Setting(string key)
        {
            if (_settings == null)
            {
                var path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "ProjectSettings.json");
                try { _settings = JObject.Parse(File.ReadAllText(path)); }
                catch (Exception e) { Debug.LogError("[app] cannot read " + path + ": " + e.Message); _settings = new JObject(); }
            }
            return (string)_settings[key] ?? "";
        }

        public static string version => Setting("bundleVersion");
        public static string identifier => Setting("applicationIdentifier");
        /// <summary>
        /// Always reports Android in this stub, whatever the host runs on; Unity reports the
        /// platform the player is actually running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Fixed to a local-network connection in this stub; Unity reports the device's current
        /// reachability, including NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isFocused { get; internal set; } = true;
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                if (_dataPath == null)
                {
                    var env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                    _dataPath = Path.GetFullPath(string.IsNullOrEmpty(env) ? "./userdata" : env);
                }
                Directory.CreateDirectory(_dataPath);
                return _dataPath;
            }
        }

        public static string temporaryCachePath
        {
            get { var p = Path.Combine(Path.GetTempPath(), "unity-cache"); Directory.CreateDirectory(p); return p; }
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL and tells EngineHost; Unity opens it in the system browser or
            // handler.
            Debug.Log("[app] OpenURL " + url);
            EngineHost.NotifyOpenURL(url);
        }

        public static void Quit()
        {
            // Only logs and tells EngineHost; Unity shuts the player down.
            Debug.Log("[app] Quit");
            EngineHost.NotifyQuit();
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The dpi and the screen size are fixed values in this stub; Unity reports those of the
        /// actual display.
        /// </summary>
        public static float dpi => 160f;
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    // persistentDataPath/prefs.json: one JSON object, key -> string or number. Loaded lazily, written by Save().
    public static class PlayerPrefs
    {
        static JObject _prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        static JObject Prefs
        {
            get
            {
                if (_prefs != null) return _prefs;
                try { _prefs = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject(); }
                catch (Exception e) { Debug.LogError("[prefs] cannot read " + FilePath + ": " + e.Message); _prefs = new JObject(); }
                return _prefs;
            }
        }

        // Called by EngineHost.Reset: forget the loaded prefs (unsaved changes are lost, as when an app is killed).
        public static void ResetCache() => _prefs = null;

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);

        public static string GetString(string key, string defaultValue = "") =>
            Prefs[key] is JValue v && v.Type == JTokenType.String ? (string)v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs[key] is JValue v && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        public static void SetString(string key, string value) => Prefs[key] = value ?? "";
        public static void SetInt(string key, int value) => Prefs[key] = value;

        public static void Save()
        {
            if (_prefs == null) return;
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, _prefs.ToString(Formatting.Indented));
            File.Move(tmp, FilePath, true);
        }
    }
}

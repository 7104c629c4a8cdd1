// Stand-in for Unity's static services: Application, Debug, Screen, SleepTimeout, Time, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
    public enum NetworkReachability {
        NotReachable = 0,
        /// <summary>
        /// Unity's enum also has ReachableViaCarrierDataNetwork (1), which is missing here.
        /// </summary>
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage {
        /// <summary>
        /// The only language here, with value 0, unlike its value in Unity's longer SystemLanguage
        /// enum.
        /// </summary>
        English
    }

    public static class Application {
        static string dataPath;

        // The folder named by GAME_DATA_PATH, else <current dir>/gamedata; created on first use.
        public static string persistentDataPath {
            get {
                if (dataPath == null) {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "gamedata") : env;
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }

        /// <summary>
        /// Fixed values here. Unity reports the real network state, the device language and the
        /// version from the player settings.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string version { get { return "1.0"; } }

        public static void Quit() {
            Engine.QuitRequested = true;
            Debug.Log("Application.Quit()");
        }

        internal static void Reset() {
            dataPath = null;
        }
    }

    public static class Debug {
        // Stub-only: every line logged, for tests. Lock it to read: other threads log too.
        public static List<string> LogMessages = new List<string>();

        public static void Log(object message) { Write("[log] ", message); }
        public static void LogError(object message) { Write("[error] ", message); }

        static void Write(string prefix, object message) {
            string line = prefix + (message == null ? "Null" : message.ToString());
            lock (LogMessages) {
                LogMessages.Add(line);
                Console.Out.WriteLine(line);
            }
        }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1024 by 600 here, while Unity reports the actual screen size. Setting
        /// sleepTimeout only stores the value and has no other effect.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 600; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Time {
        const float Step = 0.05f;
        internal static double timeValue;

        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Every frame counts as a fixed 0.05 s times timeScale here, where Unity measures real
        /// frame time.
        /// </summary>
        public static float deltaTime { get { return Step * timeScale; } }
        public static float unscaledDeltaTime { get { return Step; } }

        internal static void Advance() {
            timeValue += (double)Step * timeScale;
        }

        internal static void Reset() {
            timeValue = 0;
            timeScale = 1;
        }
    }

    // Kept in <persistentDataPath>/prefs.txt, one "type<TAB>key<TAB>value" line each; written on every change.
    public static class PlayerPrefs {
        static Dictionary<string, object> values;
        static readonly object gate = new object();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        static Dictionary<string, object> Values {
            get {
                if (values == null) Load();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) {
            lock (gate) {
                object v;
                return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
            }
        }

        public static float GetFloat(string key, float defaultValue = 0) {
            lock (gate) {
                object v;
                return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
            }
        }

        public static string GetString(string key, string defaultValue = "") {
            lock (gate) {
                object v;
                return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static bool HasKey(string key) {
            lock (gate) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key) {
            lock (gate) {
                Values.Remove(key);
                Write();
            }
        }

        public static void Save() {
            lock (gate) Write();
        }

        static void Set(string key, object value) {
            lock (gate) {
                Values[key] = value;
                // Unlike Unity, which keeps changes in memory until Save or quit, each Set and
                // DeleteKey here rewrites the whole file.
                Write();
            }
        }

        internal static void Reset() {
            lock (gate) values = null;
        }

        static void Load() {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath)) {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), text = Unescape(parts[2]);
                switch (parts[0]) {
                    case "i": values[key] = int.Parse(text, CultureInfo.InvariantCulture); break;
                    case "f": values[key] = float.Parse(text, CultureInfo.InvariantCulture); break;
                    default: values[key] = text; break;
                }
            }
        }

        static void Write() {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in values) {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                lines.Add(type + "\t" + Escape(kv.Key) + "\t" + Escape(text));
            }
            File.WriteAllLines(FilePath, lines);
        }

        static string Escape(string s) {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s) {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] == '\\' && i + 1 < s.Length) {
                    i++;
                    sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
                } else {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }

    public static class Resources {
        // The prefab registered under that name with Engine.RegisterPrefab, or null.
        public static Object Load(string path) {
            return Engine.LoadPrefab(path);
        }
    }
}

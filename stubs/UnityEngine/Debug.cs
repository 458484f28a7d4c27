// Stand-in for the Unity engine (UnityEngine): Debug logging through a settable handler, Application, and PlayerPrefs persisted in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public interface ILogger
    {
        void Log(string tag, object message);
    }

    public static class Debug
    {
        public static Action<string> logHandler = Console.WriteLine;
        class Logger : ILogger { public void Log(string tag, object message) => Write($"{tag}: {Text(message)}"); }
        public static ILogger unityLogger { get; } = new Logger();

        static string Text(object m) => m?.ToString() ?? "Null";
        static void Write(string s) => (logHandler ?? Console.WriteLine)(s);
        public static void Log(object message) => Write(Text(message));
        /// <summary>
        /// The stub puts "Warning: " in front of the text, and LogError and LogException add their
        /// own prefixes; Unity keeps the message text as given and marks its severity in the
        /// console instead.
        /// </summary>
        public static void LogWarning(object message) => Write("Warning: " + Text(message));
        public static void LogError(object message) => Write("Error: " + Text(message));
        public static void LogException(Exception e) => Write("Exception: " + e);
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                // Unlike Unity, the folder can be set with the GAME_DATA_DIR environment variable
                // and otherwise lies in the user profile, and it is created on every read.
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tactics-game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store S
        {
            get
            {
                if (store != null) return store;
                try { if (File.Exists(FilePath)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                return store ??= new Store();
            }
        }
        internal static void Drop() => store = null;

        static void Set<T>(Dictionary<string, T> d, string key, T v)
        {
            S.ints.Remove(key); S.strings.Remove(key);
            d[key] = v;
            // Every set writes the whole file at once, whereas Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            Save();
        }
        public static void SetInt(string key, int v) => Set(S.ints, key, v);
        public static void SetString(string key, string v) => Set(S.strings, key, v ?? "");
        public static int GetInt(string key, int d = 0) => S.ints.TryGetValue(key, out var v) ? v : d;
        public static string GetString(string key, string d = "") => S.strings.TryGetValue(key, out var v) ? v : d;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.strings.ContainsKey(key);
        static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
    }
}

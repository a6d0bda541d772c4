// Stand-in for the game engine: preferences kept in a JSON file (PLAYERPREFS_FILE, default playerprefs.json).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps int, float and string preferences in three dictionaries read from a JSON file on first
    /// use, a key living in at most one of them; every set or delete writes the whole file at once,
    /// unlike Unity, which writes preferences to disk on Save or on quit.
    /// </summary>
    public static class PlayerPrefs
    {
        class Data
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Data data;
        static string path;

        static Data D
        {
            get
            {
                if (data == null)
                {
                    path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                    if (string.IsNullOrEmpty(path)) path = "playerprefs.json";
                    data = File.Exists(path) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(path)) ?? new Data() : new Data();
                }
                return data;
            }
        }

        public static void Reload() { data = null; }

        public static void Save()
        {
            string json = JsonConvert.SerializeObject(D);
            File.WriteAllText(path, json);
        }

        static void Remove(string key)
        {
            D.ints.Remove(key);
            D.floats.Remove(key);
            D.strings.Remove(key);
        }

        static void Set<T>(Dictionary<string, T> dict, string key, T value)
        {
            Remove(key);
            dict[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) { Set(D.ints, key, value); }
        public static void SetFloat(string key, float value) { Set(D.floats, key, value); }
        public static void SetString(string key, string value) { Set(D.strings, key, value); }
        public static int GetInt(string key, int defaultValue = 0) => D.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => D.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => D.ints.ContainsKey(key) || D.floats.ContainsKey(key) || D.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            D.ints.Clear();
            D.floats.Clear();
            D.strings.Clear();
            Save();
        }
    }
}

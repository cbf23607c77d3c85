// Stand-in for Unity's PlayerPrefs: typed key/value store kept in <persistentDataPath>/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        // Loaded on first use, and again whenever the persistent data path has changed since.
        static Store Current
        {
            get
            {
                string path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                    loadedFrom = path;
                }
                return store;
            }
        }

        public static void SetInt(string key, int value) { Remove(key); Current.ints[key] = value; }

        public static void SetFloat(string key, float value) { Remove(key); Current.floats[key] = value; }

        public static void SetString(string key, string value) { Remove(key); Current.strings[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue) { return Current.ints.TryGetValue(key, out int v) ? v : defaultValue; }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue) { return Current.floats.TryGetValue(key, out float v) ? v : defaultValue; }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue) { return Current.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static bool HasKey(string key)
        {
            Store s = Current;
            return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key) { Remove(key); }

        public static void DeleteAll()
        {
            Store s = Current;
            s.ints.Clear();
            s.floats.Clear();
            s.strings.Clear();
        }

        public static void Save()
        {
            string text = JsonConvert.SerializeObject(Current, Formatting.Indented);
            File.WriteAllText(FilePath, text);
        }

        // A key holds one value of one type, as in Unity.
        static void Remove(string key)
        {
            Store s = Current;
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
        }
    }
}

// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed values kept in PlayerPrefs.json in Host.PersistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_Store;
        private static string s_Path;

        private static Store Prefs
        {
            get
            {
                string path = Path.Combine(Host.PersistentDataPath, "PlayerPrefs.json");
                if (s_Store == null || s_Path != path)
                {
                    s_Path = path;
                    s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return s_Store;
            }
        }

        private static void Save()
        {
            // Each change is written to disk at once here; Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Store));
        }

        public static bool HasKey(string key)
        {
            Store s = Prefs;
            return s.Ints.ContainsKey(key) || s.Floats.ContainsKey(key) || s.Strings.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return Prefs.Ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return Prefs.Floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Prefs.Strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key).Ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Set(key).Floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Set(key).Strings[key] = value;
            Save();
        }

        // A key holds one value of one type, as in Unity.
        private static Store Set(string key)
        {
            Store s = Prefs;
            s.Ints.Remove(key);
            s.Floats.Remove(key);
            s.Strings.Remove(key);
            return s;
        }
    }
}

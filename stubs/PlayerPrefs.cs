// Stands in for UnityEngine.PlayerPrefs: a dictionary; Save writes it to Host.PrefsFile (JSON) when one is set.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        internal static void Clear() { values.Clear(); }

        internal static void Load(string file)
        {
            values.Clear();
            if (file == null || !File.Exists(file)) return;
            foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) ?? new Dictionary<string, object>())
                values[pair.Key] = pair.Value is long l ? (object)(int)l : pair.Value is double d ? (object)(float)d : pair.Value;
        }

        public static void Save()
        {
            // Unless Host.PrefsFile is set, nothing is written here and the values last only for
            // the process, unlike Unity, where Save writes the prefs to the device's storage.
            if (Host.PrefsFile != null) File.WriteAllText(Host.PrefsFile, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is T t ? t : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
    }
}

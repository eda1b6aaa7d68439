// Stand-in for UnityEngine's PlayerPrefs (Unity engine is not available here): values kept in memory, read
// lazily from playerprefs.json in Application.persistentDataPath, written there by Save() and on quit.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values make a round trip through JSON, so a whole-number float saved to the file comes back
    /// as an int after a reload. GetFloat still reads it, but GetInt then returns it too, and
    /// entries of any other JSON kind are dropped.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                    {
                        var e = kv.Value;
                        if (e.ValueKind == JsonValueKind.String) values[kv.Key] = e.GetString();
                        else if (e.TryGetInt32(out int i)) values[kv.Key] = i;
                        else if (e.ValueKind == JsonValueKind.Number) values[kv.Key] = e.GetSingle();
                    }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out var v) ? v is float f ? f : v is int i ? i : defaultValue : defaultValue;
        }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        internal static void Forget() { values = null; }
    }
}

// Stand-in for Unity: PlayerPrefs for real - int/float/string values kept in the file PlayerPrefs.json under
// Application.persistentDataPath, read lazily and written on every change and on Save, so a restarted program
// finds them. EngineHost.Reset() keeps the file and reads it again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public partial class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public partial class PlayerPrefs
    {
        // value: ("i"|"f"|"s", text)
        static Dictionary<string, KeyValuePair<string, string>> s_Values;

        /// <summary>
        /// Values are kept in a JSON file under Application.persistentDataPath, unlike Unity, which
        /// uses each platform's own store, such as the registry on Windows or a plist file on
        /// macOS.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Unload() => s_Values = null;

        static Dictionary<string, KeyValuePair<string, string>> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, KeyValuePair<string, string>>();
                var path = FilePath;
                if (File.Exists(path))
                {
                    try
                    {
                        using var doc = JsonDocument.Parse(File.ReadAllText(path));
                        foreach (var p in doc.RootElement.EnumerateObject())
                            s_Values[p.Name] = new KeyValuePair<string, string>(p.Value[0].GetString(), p.Value[1].GetString());
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                }
                return s_Values;
            }
        }

        static void Write()
        {
            var path = FilePath;
            using (var stream = File.Create(path))
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (var p in Values)
                {
                    w.WriteStartArray(p.Key);
                    w.WriteStringValue(p.Value.Key);
                    w.WriteStringValue(p.Value.Value);
                    w.WriteEndArray();
                }
                w.WriteEndObject();
            }
        }

        static void Set(string key, string type, string value)
        {
            Values[key] = new KeyValuePair<string, string>(type, value);
            // Every change rewrites the whole file at once, unlike Unity, which writes preferences
            // to disk only on Save or when the application quits.
            Write();
        }

        public static void SetInt(string key, int value) => Set(key, "i", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s", value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && v.Key == "i" ? int.Parse(v.Value, CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out var v) && v.Key == "f" ? float.Parse(v.Value, CultureInfo.InvariantCulture) : defaultValue;

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out var v) && v.Key == "s" ? v.Value : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Write();
        }

        public static void Save() => Write();
    }
}

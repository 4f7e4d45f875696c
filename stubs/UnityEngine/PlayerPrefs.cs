// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Preferences kept in memory and written by Save to DataPath/PlayerPrefs.json
    /// (a JSON object: key -> "s:text" or "i:number").
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static bool _dirty;

        private static string FilePath
        {
            get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    try
                    {
                        // Values are loaded lazily from a JSON file under Engine.DataPath, unlike
                        // Unity, which keeps PlayerPrefs in platform storage such as the Windows
                        // registry or a macOS plist; a file that does not parse is logged and the
                        // stub starts empty.
                        _values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                                  ?? new Dictionary<string, string>();
                    }
                    catch (JsonException e)
                    {
                        Debug.LogError("PlayerPrefs file unreadable, starting empty: " + e.Message);
                    }
                }
                return _values;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            string raw;
            return Values.TryGetValue(key, out raw) && raw.StartsWith("s:") ? raw.Substring(2) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = "s:" + (value ?? string.Empty);
            _dirty = true;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string raw;
            int value;
            return Values.TryGetValue(key, out raw) && raw.StartsWith("i:") &&
                   int.TryParse(raw.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                ? value
                : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
            _dirty = true;
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) _dirty = true;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
            _dirty = false;
        }

        /// <summary>Saves unsaved changes (as the player does when it quits) and forgets the values.</summary>
        internal static void Unload()
        {
            if (_values != null && _dirty) Save();
            _values = null;
            _dirty = false;
        }
    }
}

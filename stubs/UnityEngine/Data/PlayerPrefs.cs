// Stand-in for Unity's PlayerPrefs (not the engine): typed int/string values kept in memory, read from a JSON
// file on first use (path set by the host with UnityHost.SetPrefsFile) and written back to it on Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        internal static string file = "PlayerPrefs.json";
        static Store store;

        internal static void SetFile(string path)
        {
            file = path;
            store = null;
        }

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Data.ints[key] = value;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Data.strings[key] = value;
        }

        static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
        }

        /// <summary>
        /// Only Save writes the file in this stub, unlike Unity, which also writes PlayerPrefs to
        /// disk when the application quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(Data));
        }
    }
}

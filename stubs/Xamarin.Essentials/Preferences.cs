// Stands in for Xamarin.Essentials.Preferences: each shared name is a JSON file in the app's data folder
// ($JALDALIN_DATA/shared_prefs/<name>.json), read on first use and written on each Set.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly Dictionary<string, JObject> _files = new Dictionary<string, JObject>();

        public static bool ContainsKey(string key, string sharedName)
        {
            lock (_files)
            {
                return Load(sharedName).ContainsKey(key);
            }
        }

        public static string Get(string key, string defaultValue, string sharedName) => Read(key, defaultValue, sharedName);

        public static bool Get(string key, bool defaultValue, string sharedName) => Read(key, defaultValue, sharedName);

        public static int Get(string key, int defaultValue, string sharedName) => Read(key, defaultValue, sharedName);

        public static long Get(string key, long defaultValue, string sharedName) => Read(key, defaultValue, sharedName);

        public static float Get(string key, float defaultValue, string sharedName) => Read(key, defaultValue, sharedName);

        public static void Set(string key, string value, string sharedName) => Write(key, value == null ? null : new JValue(value), sharedName);

        public static void Set(string key, bool value, string sharedName) => Write(key, new JValue(value), sharedName);

        public static void Set(string key, int value, string sharedName) => Write(key, new JValue(value), sharedName);

        public static void Set(string key, long value, string sharedName) => Write(key, new JValue(value), sharedName);

        public static void Set(string key, float value, string sharedName) => Write(key, new JValue(value), sharedName);

        private static T Read<T>(string key, T defaultValue, string sharedName)
        {
            lock (_files)
            {
                return Load(sharedName).TryGetValue(key, out var token) ? token.ToObject<T>() : defaultValue;
            }
        }

        // A null string removes the key, as on the phone.
        private static void Write(string key, JToken value, string sharedName)
        {
            lock (_files)
            {
                var values = Load(sharedName);
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                File.WriteAllText(PathOf(sharedName), values.ToString(Formatting.Indented));
            }
        }

        private static JObject Load(string sharedName)
        {
            var path = PathOf(sharedName);
            if (!_files.TryGetValue(path, out var values))
            {
                values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                _files[path] = values;
            }
            return values;
        }

        private static string PathOf(string sharedName) => Path.Combine(FileSystem.Folder("shared_prefs"), sharedName + ".json");
    }
}

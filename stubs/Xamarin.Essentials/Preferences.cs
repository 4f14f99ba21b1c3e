// Stand-in for the Xamarin.Essentials package (its .NET Standard build throws on this host): preferences kept in DM_HOME/preferences.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object _sync = new object();

        public static string Get(string key, string defaultValue)
        {
            lock (_sync)
            {
                // Read on every call, so a value written by another run is seen.
                return load().TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        public static void Set(string key, string value)
        {
            lock (_sync)
            {
                var values = load();
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                var path = filePath();
                var temp = path + ".tmp";
                File.WriteAllText(temp, JsonConvert.SerializeObject(values, Formatting.Indented), new UTF8Encoding(false));
                if (File.Exists(path))
                {
                    File.Replace(temp, path, null);
                }
                else
                {
                    File.Move(temp, path);
                }
            }
        }

        private static Dictionary<string, string> load()
        {
            var path = filePath();
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Without DM_HOME the file goes in a DM folder under local application data.
        /// Xamarin.Essentials instead keeps values in the platform's own store, such as
        /// SharedPreferences on Android or NSUserDefaults on iOS.
        /// </summary>
        private static string filePath()
        {
            var home = Environment.GetEnvironmentVariable("DM_HOME");
            if (string.IsNullOrEmpty(home))
            {
                home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DM");
            }
            Directory.CreateDirectory(home);
            return Path.Combine(home, "preferences.json");
        }
    }
}

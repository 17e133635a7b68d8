// Stand-in for Unity Remote Settings (UnityEngine.RemoteSettings): values read from the key=value file
// remote-settings.txt in the data folder on each call, else the default the game passes.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Re-reads remote-settings.txt under Engine.DataPath on every Get call; unlike Unity, whose
    /// values come from the Remote Settings service and are kept between updates, nothing is
    /// fetched or cached here.
    /// </summary>
    public static class RemoteSettings
    {
        const string FileName = "remote-settings.txt";

        public static int GetInt(string key, int defaultValue)
        {
            string text;
            int value;
            if (TryGet(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            string text;
            if (!TryGet(key, out text))
            {
                return defaultValue;
            }
            bool value;
            if (bool.TryParse(text, out value))
            {
                return value;
            }
            int number;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            string text;
            return TryGet(key, out text) ? text : defaultValue;
        }

        static bool TryGet(string key, out string value)
        {
            Dictionary<string, string> settings = Read();
            return settings.TryGetValue(key, out value);
        }

        // One "key=value" a line; blank lines and lines starting with # are skipped.
        static Dictionary<string, string> Read()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            string path = Path.Combine(Engine.DataPath, FileName);
            if (!File.Exists(path))
            {
                return settings;
            }
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq <= 0)
                {
                    continue;
                }
                settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return settings;
        }
    }
}

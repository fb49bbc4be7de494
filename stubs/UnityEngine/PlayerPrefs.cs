// Stand-in for UnityEngine.PlayerPrefs (engine): settings kept in a file so they survive a restart.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>Key/value settings stored as "key=value" lines in <see cref="Path"/>.</summary>
    public static class PlayerPrefs
    {
        /// <summary>Host setting: the file that keeps the settings.</summary>
        public static string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "playerprefs.txt");
        static Dictionary<string, string> s_Values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(Path))
                    foreach (string line in File.ReadAllLines(Path))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) s_Values[line.Substring(0, i)] = line.Substring(i + 1);
                    }
                return s_Values;
            }
        }

        public static float GetFloat(string key, float defaultValue)
        {
            // A key written by SetInt parses as a float here and its value is returned; Unity
            // keeps int and float keys apart and returns defaultValue for such a key.
            return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : defaultValue;
        }

        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> p in Values) lines.Add(p.Key + "=" + p.Value);
            File.WriteAllLines(Path, lines);
        }
    }
}

// Replacement for the legacy file-based PlayerPrefs store that the old version of the game saved
// into: string and int values by key, in the text file PreviewLabsPlayerPrefs.txt of the
// persistent data folder, one "key=value" a line; Save writes what is left.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PreviewLabs
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        public static string FilePath => Path.Combine(Application.persistentDataPath, "PreviewLabsPlayerPrefs.txt");

        static Dictionary<string, string> Values()
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (var line in File.ReadAllLines(FilePath).Where(l => l.Contains('=')))
                    {
                        int at = line.IndexOf('=');
                        values[line.Substring(0, at)] = line.Substring(at + 1);
                    }
                }
            }
            return values;
        }

        public static string GetString(string key, string defaultValue = "") => Values().TryGetValue(key, out var v) ? v : defaultValue;

        public static int GetInt(string key, int defaultValue) =>
            Values().TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;

        public static void DeleteKey(string key) { Values().Remove(key); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values().Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>Forgets what was read, so the file is read again (a new start of the program).</summary>
        public static void Reload() { values = null; }
    }
}

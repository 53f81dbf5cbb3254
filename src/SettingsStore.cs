using System.Collections.Generic;
using System.IO;

namespace TextCompare
{
    /// <summary>
    /// The INI settings file: a [Section] line, then Key=Value lines. Every Write saves the file
    /// at once, so the values last from one run to the next.
    /// </summary>
    public sealed class SettingsStore
    {
        private readonly string _path;

        public SettingsStore(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Returns the key's value in the section, or an empty string when the file, the section or
        /// the key is missing.
        /// </summary>
        public string Read(string section, string key)
        {
            List<string> lines = Load();
            int index = FindKey(lines, section, key, out _);
            if (index < 0) return string.Empty;

            string line = lines[index];
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Replaces the key's value, or adds the key at the end of its section, or adds the section
        /// at the end of the file. All other lines are kept.
        /// </summary>
        public void Write(string section, string key, string value)
        {
            List<string> lines = Load();
            string entry = key + "=" + value;
            int index = FindKey(lines, section, key, out int sectionEnd);

            if (index >= 0) lines[index] = entry;
            else if (sectionEnd >= 0) lines.Insert(sectionEnd, entry);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(entry);
            }

            File.WriteAllLines(_path, lines);
        }

        List<string> Load()
        {
            return File.Exists(_path) ? new List<string>(File.ReadAllLines(_path)) : new List<string>();
        }

        /// <summary>
        /// Returns the index of the key's line in the section, or -1. sectionEnd is the index just
        /// past the section's last non-blank line, or -1 when the section is missing.
        /// </summary>
        static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;

            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    inSection = text.Substring(1, text.Length - 2).Trim() == section;
                    if (inSection) sectionEnd = i + 1;
                }
                else if (inSection && text.Length > 0)
                {
                    sectionEnd = i + 1;
                    int equals = text.IndexOf('=');
                    if (equals > 0 && text.Substring(0, equals).Trim() == key) return i;
                }
            }

            return -1;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CogUiFramework.Services
{
    /// <summary>
    /// Reads and writes values in a plain INI file ([SECTION] lines followed by key=value lines).
    /// Section and key names match without regard to case.
    /// </summary>
    public class IniFile
    {
        public string Path { get; }

        public IniFile(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Returns the trimmed value of the key in the section, or an empty string when the file,
        /// the section or the key is missing.
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            if (!File.Exists(Path))
            {
                return string.Empty;
            }

            var lines = File.ReadAllLines(Path);
            var (start, end) = FindSection(lines, section);
            if (start < 0)
            {
                return string.Empty;
            }

            var keyLine = FindKey(lines, start, end, key);
            return keyLine < 0 ? string.Empty : lines[keyLine][(lines[keyLine].IndexOf('=') + 1)..].Trim();
        }

        /// <summary>
        /// Sets the key in the section, replacing its line when it is there, adding it at the end of
        /// the section otherwise, and adding the section at the end of the file when it is missing.
        /// The file is created when it does not exist.
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            var lines = File.Exists(Path) ? File.ReadAllLines(Path).ToList() : new List<string>();
            var newLine = key + "=" + value;

            var (start, end) = FindSection(lines, section);
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(newLine);
            }
            else
            {
                var keyLine = FindKey(lines, start, end, key);
                if (keyLine >= 0)
                {
                    lines[keyLine] = newLine;
                }
                else
                {
                    // After the section's last non-blank line, so a blank line before the next
                    // section stays where it is.
                    var insertAt = end;
                    while (insertAt > start + 1 && string.IsNullOrWhiteSpace(lines[insertAt - 1]))
                    {
                        insertAt--;
                    }
                    lines.Insert(insertAt, newLine);
                }
            }

            File.WriteAllLines(Path, lines);
        }

        /// <summary>
        /// Index of the section's header line and the index where the section ends (the next header
        /// or the end of the file); (-1, -1) when the section is missing.
        /// </summary>
        private static (int Start, int End) FindSection(IReadOnlyList<string> lines, string section)
        {
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.StartsWith('[') && line.EndsWith(']') &&
                    string.Equals(line[1..^1].Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    var end = i + 1;
                    while (end < lines.Count && !lines[end].TrimStart().StartsWith('['))
                    {
                        end++;
                    }
                    return (i, end);
                }
            }

            return (-1, -1);
        }

        private static int FindKey(IReadOnlyList<string> lines, int start, int end, string key)
        {
            for (var i = start + 1; i < end; i++)
            {
                var line = lines[i];
                var equals = line.IndexOf('=');
                if (equals > 0 && !line.TrimStart().StartsWith(';') &&
                    string.Equals(line[..equals].Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}

/*
 * Keeps key=value lines under [section] headers in one config.ini, reading the whole file on every
 * call and rewriting it whole on every write. The getters take the raw text after "key=" and
 * return the default when the file, section or key is missing or the text does not parse. Reads
 * and writes find their line through the same FindKey scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace River.Core
{
    /// <summary>
    /// Ini文件读写: config.ini beside the program, [IniSection] and IniKey=value.
    /// </summary>
    public class IniUtil
    {
        /// <summary>
        /// Fixed once, when the type loads, from the application base directory, so every call uses
        /// the same file.
        /// </summary>
        private static readonly string _iniPath = AppDomain.CurrentDomain.BaseDirectory + "config.ini";

        public static DateTime INIGetDateValue(IniSection section, IniKey key, DateTime defaultValue)
        {
            DateTime value;
            return DateTime.TryParse(INIGetValue(section, key), out value) ? value : defaultValue;
        }

        public static int INIGetIntValue(IniSection section, IniKey key, int defaultValue)
        {
            int value;
            return int.TryParse(INIGetValue(section, key), out value) ? value : defaultValue;
        }

        /// <summary>
        /// Replaces an existing key in place. Otherwise it inserts the key right after its section
        /// header, or appends a new header when there is none. Starting without a file, writing
        /// Ocr=10 gives the two lines "[BaiduAuth]" and "Ocr=10".
        /// </summary>
        public static void INIWriteValue(IniSection section, IniKey key, string value)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key);
            if (index >= 0)
            {
                lines[index] = key + "=" + value;
            }
            else
            {
                int start = lines.IndexOf("[" + section + "]");
                if (start < 0)
                {
                    lines.Add("[" + section + "]");
                    start = lines.Count - 1;
                }
                lines.Insert(start + 1, key + "=" + value);
            }
            File.WriteAllLines(_iniPath, lines);
        }

        private static string INIGetValue(IniSection section, IniKey key)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key);
            // Skips the key name and its '=' without trimming, so "Ocr=10" gives "10" and "Ocr=
            // 10" gives " 10".
            return index < 0 ? null : lines[index].Substring(key.ToString().Length + 1);
        }

        private static List<string> ReadLines()
        {
            // A missing file reads as no lines, so getters give their defaults and the first write
            // creates the file.
            return File.Exists(_iniPath) ? File.ReadAllLines(_iniPath).ToList() : new List<string>();
        }

        /// <summary>
        /// The line of the key within its section, or -1.
        /// </summary>
        private static int FindKey(List<string> lines, IniSection section, IniKey key)
        {
            int start = lines.IndexOf("[" + section + "]");
            // When the section is absent, start is -1 and the loop never runs. Otherwise the scan
            // stops at the next line that begins with '['. The match is case-sensitive and exact,
            // so "Ocr =" is not found.
            for (int i = start + 1; start >= 0 && i < lines.Count && !lines[i].StartsWith("["); i++)
            {
                if (lines[i].StartsWith(key + "="))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

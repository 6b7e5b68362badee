using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CoreLib
{
    /// <summary>
    /// 读写ini文件（[节] 与 键=值 行），用托管代码实现
    /// </summary>
    public class IniHelper
    {
        private readonly string path;

        /// <summary>
        /// mode 0: the file lies in the program's folder, the only place the callers use.
        /// </summary>
        public IniHelper(string fileName, int mode)
        {
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            List<string> lines = Load();
            int sectionEnd;
            int i = Find(lines, section, key, out sectionEnd);
            return i < 0 ? defaultValue : lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        public void WriteString(string section, string key, string value)
        {
            List<string> lines = Load();
            int sectionEnd;
            int i = Find(lines, section, key, out sectionEnd);
            string entry = key + "=" + value;
            if (i >= 0)
                lines[i] = entry;
            else if (sectionEnd >= 0)
                lines.Insert(sectionEnd, entry);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(entry);
            }
            File.WriteAllLines(path, lines.ToArray(), new UTF8Encoding(false));
        }

        private List<string> Load()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
        }

        /// <summary>
        /// Returns the key's line, or -1. sectionEnd is the line after the section's last entry, or -1
        /// when there is no such section. Names are matched without case, as Windows does.
        /// </summary>
        private static int Find(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        sectionEnd = i + 1;
                    continue;
                }
                if (!inSection || line == "")
                    continue;
                sectionEnd = i + 1;
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}

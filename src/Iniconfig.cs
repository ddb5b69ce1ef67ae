using System;
using System.IO;

namespace Iniconfig
{
    public class OperateIniFile
    {
        /// <summary>
        /// Reads key=value from [section] of an INI file such as a .wba white balance file. Names
        /// are compared without case and surrounding spaces. A missing file, section or key gives
        /// defaultValue, or "" when that is null.
        /// </summary>
        public static string ReadIniData(string section, string key, string defaultValue, string path)
        {
            string value = defaultValue ?? "";
            if (!File.Exists(path))
            {
                return value;
            }
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section.Trim(), StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && line.Contains("="))
                {
                    int split = line.IndexOf('=');
                    if (string.Equals(line.Substring(0, split).Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(split + 1).Trim();
                    }
                }
            }
            return value;
        }
    }
}

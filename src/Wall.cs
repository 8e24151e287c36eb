using System.Collections.Generic;
using System.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping
{
    /// <summary>
    /// One section of the program's settings. All sections are read once a process from
    /// settings.ini in the current working directory, a plain text of "[Section]" header lines
    /// and "key = value" lines.
    /// </summary>
    public class Wall
    {
        private static readonly Dictionary<string, Wall> walls = Read("settings.ini");

        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        private static Dictionary<string, Wall> Read(string fileName)
        {
            Dictionary<string, Wall> sections = new Dictionary<string, Wall>();
            if (!File.Exists(fileName)) return sections;

            Wall section = null;
            foreach (string text in File.ReadAllLines(fileName))
            {
                string line = text.Trim();
                int i = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out section))
                    {
                        section = new Wall();
                        sections[name] = section;
                    }
                }
                else if ((section != null) && (i > 0))
                {
                    section.values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
            }
            return sections;
        }

        /// <summary>
        /// The section [name], or null when the file or the section is missing.
        /// </summary>
        public static Wall RootGetWall(string name)
        {
            Wall wall;
            return walls.TryGetValue(name, out wall) ? wall : null;
        }

        /// <summary>
        /// The value of the key, or defaultValue when the wall is null or the key is missing.
        /// </summary>
        public static string GetString(Wall wall, string key, string defaultValue)
        {
            string value;
            return ((wall != null) && wall.values.TryGetValue(key, out value)) ? value : defaultValue;
        }

        /// <summary>
        /// The true/false value of the key, or defaultValue when the wall is null, the key is
        /// missing or its value is no boolean.
        /// </summary>
        public static bool GetBoolean(Wall wall, string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetString(wall, key, null), out value) ? value : defaultValue;
        }
    }
}

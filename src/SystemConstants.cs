using System;
using System.IO;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
    /// <summary>
    /// Platform constants and the [System] settings, read once a process.
    /// </summary>
    public class SystemConstants
    {
        private static readonly Wall system = Wall.RootGetWall("System");

        /// <summary>
        /// The log directory, relative to the working directory. The library never creates it.
        /// </summary>
        static public readonly string loggingPath = Wall.GetString(system, "loggingPath", "log");
        static public readonly string fileSeparator = Path.DirectorySeparatorChar.ToString();
        static public readonly string eol = Environment.NewLine;

        static public readonly string ProcessAlias = Wall.GetString(system, "processAlias", null);
        static public readonly bool LogToConsoleOnly = Wall.GetBoolean(system, "logToConsoleOnly", false);
    }
}

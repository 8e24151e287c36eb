/*
 * Writes log lines to one file and can also echo them to the console. The constructor stores the
 * settings and, unless console-only logging is configured, calls OpenWriter. OpenWriter first
 * rotates older copies through PreserveFile, then opens the file for append or overwrite.
 * AddMessage writes and flushes each line under a lock on the instance. A null writer, left by
 * console-only mode or a failed open, skips the file and keeps only the console copy.
 */
using System;
using System.IO;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;

namespace Zentevik.EvvaVex.Private.Services.FileLogRepository
{
    public class LogFile
    {
        /// <summary>
        /// Cleared after the first console write failure, so later messages stop trying the
        /// console.
        /// </summary>
        private bool fileCopyTTY;
        /// <summary>
        /// Total number of files kept, counting the live one; 1 or less turns rotation off.
        /// </summary>
        private int fileVersions = 1;

        private StreamWriter logWriter;
        private bool fileAppend;
        private string fileName;

        public LogFile(String name, bool append, bool copyTTY, int versions)
        {
            fileName = name;
            fileAppend = append;
            fileVersions = versions;
            fileCopyTTY = copyTTY;

            // Only open a logging file if logging output is to a file. If not only console logging is used and we do not want
            // to create a file at all.
            if (!SystemConstants.LogToConsoleOnly)
            {
                // May return null when the directory is missing or the open fails; AddMessage
                // handles a null writer.
                logWriter = OpenWriter();
            }
        }

        private void PreserveFile()
        {
            // Rotation applies only when the file is recreated; in append mode a single file keeps
            // growing.
            if (fileVersions <= 1 || fileAppend) return;

            FileInfo version;
            // With versions 4, i runs 1 then 0: name.1 moves to name.2 and name.0 moves to name.1.
            // Working from the highest slot down means no copy is overwritten before it has moved.
            // The live file then becomes name.0, so at most four files remain.
            for (int i = (fileVersions - 3); i > -1; i--)
            {
                version = new FileInfo(fileName + "." + i);
                if (version.Exists)
                {
                    string nextVersionFileName = fileName + "." + (i + 1);
                    if (File.Exists(nextVersionFileName))
                    {
                        // MoveTo fails if the target exists, so the older copy in that slot is
                        // deleted first.
                        File.Delete(nextVersionFileName);
                    }

                    version.MoveTo(nextVersionFileName);
                }
            }
            version = new FileInfo(fileName);
            if (version.Exists)
            {
                string newVersionFileName = fileName + ".0";
                if (File.Exists(newVersionFileName))
                {
                    File.Delete(newVersionFileName);
                }

                version.MoveTo(newVersionFileName);
            }
        }

        /// <summary>
        /// Static, so across all LogFile instances only the first open failure is printed.
        /// </summary>
        static private bool alreadyLoggedNotAvailableError = false;

        private StreamWriter OpenWriter()
        {
            StreamWriter writer = null;

            try
            {
                PreserveFile();

                Stream stream;
                string directory = Path.GetDirectoryName(fileName);

                bool dirExists = true;
                if (!string.IsNullOrEmpty(directory))
                {
                    dirExists = Directory.Exists(directory);
                }

                if (dirExists)
                {
                    if (fileAppend)
                    {
                        // FileShare.ReadWrite lets other processes open the file while this writer
                        // holds it.
                        stream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                    else
                    {
                        stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    }

                    writer = new StreamWriter(stream);
                }
                else if (!alreadyLoggedNotAvailableError)
                {
                    alreadyLoggedNotAvailableError = true;
                    Console.Out.WriteLine("Logging initialize failed: directory " + directory + " doesn't exist.");
                }
            }
            catch (Exception ioe) when (ioe is IOException || ioe is UnauthorizedAccessException)
            {
                if (!alreadyLoggedNotAvailableError)
                {
                    alreadyLoggedNotAvailableError = true;
                    Console.Out.WriteLine("Logging initialize failed: " + ioe.Message);
                }
            }

            return (writer);
        }

        public void AddMessage(String message)
        {
            // Serializes concurrent callers so their lines do not interleave. Each line is flushed
            // at once, so the file stays current if the process ends abruptly.
            lock (this)
            {
                if (null != logWriter)
                {
                    try
                    {
                        logWriter.WriteLine(message);
                        logWriter.Flush();
                    }
                    catch (IOException ioe)
                    {
                        Console.Out.WriteLine("Error writing log to file: " + ioe.Message);
                    }
                }

                if (fileCopyTTY)
                {
                    try
                    {
                        Console.Out.WriteLine(message);
                    }
                    catch (IOException)
                    {
                        fileCopyTTY = false;
                    }
                }
            }
        }
    }
}

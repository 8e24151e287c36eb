using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Interfaces.Log;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Zentevik.EvvaVex.Private.Services.FileLogRepository
{
    /// <summary>
    /// Fixed defaults for the log directory, file names, console echo, append mode and version
    /// count used by the repository.
    /// </summary>
    public class FLRConstants
    {
        static public readonly string logPath = Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.loggingPath + Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.fileSeparator;
        static public readonly string logFile = "log.txt";
        static public readonly string errorFile = "error.txt";
        static public readonly string statFile = "stat.txt";

        static public readonly bool logTTY = true;
        static public readonly bool errorTTY = true;
        static public readonly bool statTTY = true;
        /// <summary>
        /// With append off, each run creates a fresh main log and passes the version count on, so
        /// earlier copies are rotated and kept.
        /// </summary>
        static public readonly bool append = false;
        static public readonly int versions = 4;

        static public readonly string release = Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.eol + "MIP.NET";
        static public readonly string notice = Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.eol + "(c) Contoso Systems 2001 - 2010" + Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.eol;
    }

    /// <summary>
    /// Event ids under one originator OID. The constructor is private, so these three static
    /// instances are the only ones.
    /// </summary>
    public sealed class LogEvent : BaseLogEvent  
    {
        private LogEvent()
        {
        }
        private const int OID = 50090;
        internal static readonly BaseLogEvent unknown = new LogEvent().Init(OID, 0, "unknown");
        internal static readonly BaseLogEvent initialize = new LogEvent().Init(OID, 1, "initialize");
        internal static readonly BaseLogEvent internally = new LogEvent().Init(OID, 2, "internally");
    }

    /// <summary>
    /// Writes to three LogFile targets. Every message except statistics goes to the main log.
    /// Warnings and errors also go to the error log. Statistics go only to the statistics log.
    /// </summary>
    public sealed class FileLogRepository : ILogging
    {
        private const string colon = ": ";
        private const string colonBracket = ": [";
        private const string bracketColon = "]: ";
        private const string comma = ", ";

        private const char space = ' ';
        private const char zero = '0';

        /// <summary>
        /// These targets are static and shared by all instances. Each constructor call replaces
        /// them with newly opened files.
        /// </summary>
        private static LogFile standardLog;
        private static LogFile statisticsLog;
        private static LogFile errorLog;
        private static string processName;
        private static Wall myWall;

        // Short logging format for optimal readability.
        private static bool shortLogFormat;
        /// <summary>
        /// Read once in the static constructor. Changing the configuration later has no effect on
        /// this process.
        /// </summary>
        private static bool showDeltaStartup;
        private static bool showDeltaPrevious;
        private static bool showThreadName;
        private static bool useHighResolutionTimeStamp;

        /// <summary>
        /// Per instance. Zero means no message has been composed yet, so the delta baselines are
        /// unset.
        /// </summary>
        private long firstTimeStamp;
        private long previousTimeStamp;

        // reference strings
        private static readonly string info;
        private static readonly string infoAlways;
        private static readonly string errorFatal;
        private static readonly string errorNonRecoverable;
        private static readonly string errorUserRecoverable;
        private static readonly string errorWarning;
        private static readonly string completedSuccess;
        private static readonly string completedCancelled;
        private static readonly string completedFailed;
        private static readonly string testResultSuccess;
        private static readonly string testResultFailed;
        private static readonly string statistic;

        /// <summary>
        /// Reads layout settings, picks the classifier prefixes and builds the process name used in
        /// the main log file name. shortLogFormat must be read first because the showThreadName
        /// default depends on it.
        /// </summary>
        static FileLogRepository()
        {
            myWall = Wall.RootGetWall("Logging");
            shortLogFormat = Wall.GetBoolean(myWall, "shortLogFormat", false);
            showDeltaStartup = Wall.GetBoolean(myWall, "showDeltaStartup", false);
            showDeltaPrevious = Wall.GetBoolean(myWall, "showDeltaPrevious", false);
            // By default thread names appear in the detailed layout and are hidden in the short
            // one, unless configured explicitly.
            showThreadName = Wall.GetBoolean(myWall, "showThreadName", !shortLogFormat);
            useHighResolutionTimeStamp = Wall.GetBoolean(myWall, "useHighResolutionTimeStamp", false);

            if (shortLogFormat)
            {
                // A single character per indication.
                info = "I ";
                infoAlways = "A ";
                errorFatal = "F ";
                errorNonRecoverable = "E ";
                // Same prefix as the non-recoverable case, so the two error kinds cannot be told
                // apart in the short layout.
                errorUserRecoverable = "E ";
                errorWarning = "W ";
                completedSuccess ="cS ";
                completedCancelled = "cC ";
                completedFailed = "cF ";
                testResultSuccess = "tS ";
                testResultFailed = "tF ";
                statistic = "S ";
            }
            else
            {
                info = "Info: ";
                infoAlways = "InfoAlways: ";
                errorFatal = "Error: Fatal: ";
                errorNonRecoverable = "Error: NonRecoverable: ";
                errorUserRecoverable = "Error: UserRecoverable: ";
                errorWarning = "Warning: ";
                completedSuccess = "Completed: Success: ";
                completedCancelled = "Completed: Cancelled: ";
                completedFailed = "Completed: Failed: ";
                testResultSuccess = "Test result:  Success: ";
                testResultFailed = "Test result: Failed: ";
                statistic = "Statistic: ";
            }

            Process currentProcess = Process.GetCurrentProcess();
            processName = currentProcess.ProcessName;
            // Keeps only the text after the last dot, e.g. "host.service" becomes "service". A
            // name without a dot, or with a dot only at index 0, is kept unchanged.
            int i = processName.LastIndexOf(".", StringComparison.InvariantCulture);
            if (i > 0)
            {
                processName = processName.Substring((i + 1), ((processName.Length - i) - 1));
            }

            string alias = Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.ProcessAlias;
            if (!String.IsNullOrEmpty(alias))
            {
                try
                {
                    // Setting the title can throw when there is no console window. The failure is
                    // ignored and the alias is still appended.
                    Console.Title = alias;
                }
                catch { }

                processName += "-" + alias;
            }

            // Final form is name[-alias]-pid, e.g. "service-alias-1234", which keeps the file
            // names of concurrent processes apart.
            processName = processName + "-" + currentProcess.Id;
           }

        /// <summary>
        /// Console echo per log is set by marker files or directories in the log directory. The
        /// "on" markers are checked after the "off" markers, so they win.
        /// </summary>
        public FileLogRepository()
        {
            bool lTTY = FLRConstants.logTTY;
            bool eTTY = FLRConstants.errorTTY;
            bool sTTY = FLRConstants.statTTY;

            if (FileOrDirExists(FLRConstants.logPath + "tty_is_off")) {
                lTTY = false;
                eTTY = false;
                sTTY = false;
            } else {
                // Each per-log "off" marker is checked only when the global off marker is absent.
                eTTY = !FileOrDirExists(FLRConstants.logPath + "error_tty_is_off");
                lTTY = !FileOrDirExists(FLRConstants.logPath + "log_tty_is_off");
                sTTY = !FileOrDirExists(FLRConstants.logPath + "stat_tty_is_off");
            }
            if (FileOrDirExists(FLRConstants.logPath + "tty_is_on")) {
                lTTY = true;
                eTTY = true;
                sTTY = true;
            } else {
                if (FileOrDirExists(FLRConstants.logPath + "error_tty_is_on")) eTTY = true;
                if (FileOrDirExists(FLRConstants.logPath + "log_tty_is_on")) lTTY = true;
                if (FileOrDirExists(FLRConstants.logPath + "stat_tty_is_on")) sTTY = true;
            }
            if (lTTY) {
                if (eTTY) {
                    // This combination is not possible, since the primary log is the one the
                    // error will be listed in as well. So error output to TTY is turned off.
                    eTTY = false;
                }
            }

            String timeTag = DateTimeUtil.NowInMilliSeconds();
            // Splits the timestamp after the first 8 characters and keeps the next 10. The tag
            // must be at least 18 characters, or Substring throws.
            String time = timeTag.Substring(0, 8) + "-" + timeTag.Substring(8, 10);
            FileInfo logInfo = new FileInfo(FLRConstants.logPath + FLRConstants.logFile);

            // Inserts the process name and start time before the extension, e.g. "log.txt" becomes
            // "log-service-1234-<time>.txt".
            string myFile = logInfo.FullName.Substring(0, (logInfo.FullName.Length - logInfo.Extension.Length)) + "-" + processName + "-" + time + logInfo.Extension;

            // Appending implies a single file; otherwise the configured number of versions is
            // kept.
            standardLog = new LogFile(myFile, FLRConstants.append, lTTY, ((FLRConstants.append) ? 1 : FLRConstants.versions));
            // The error and statistics files have fixed names and are always appended, so all
            // processes and runs share them without rotation.
            errorLog = new LogFile(FLRConstants.logPath + FLRConstants.errorFile, true, eTTY, 1);
            statisticsLog = new LogFile(FLRConstants.logPath + FLRConstants.statFile, true, sTTY, 1);

            standardLog.AddMessage(FLRConstants.release + FLRConstants.notice);
            // A null thread name concatenates as empty, leaving ": : " in this line.
            standardLog.AddMessage(time + colon + Thread.CurrentThread.Name + ": ==== Opened log repository ====");
        }

        /// <summary>
        /// A marker counts whether it was created as a file or as a directory.
        /// </summary>
        private bool FileOrDirExists(string name)
        {
            return File.Exists(name) || Directory.Exists(name);
        }

        // The composer that decides the layout of a log message.
        private String ComposeMessage(int originator, int eventId, string threadName,
            string classify, String description)
        {
            // The capacity is only a size hint. A null description counts as zero, and appending
            // null adds nothing.
            StringBuilder message = new StringBuilder(classify.Length + ((description == null) ? 0 : description.Length) + 100);
            DateTime dateTime = ((useHighResolutionTimeStamp) ? TimeStamp.Now : DateTime.Now);

            if (shortLogFormat)
            {
                // First calculate possible delta time stamps.
                if (firstTimeStamp == 0)
                {
                    // The first message sets both baselines, so its deltas print as 0.
                    firstTimeStamp = dateTime.Ticks;
                    previousTimeStamp = firstTimeStamp;
                }

                // A compact layout used in combination with the log viewer.
                // The format is: HHMMSS.mmm[ startup delta time][ previous delta time] [ThreadName]: [Classifying]message
                int value = dateTime.Hour;
                // Zero-pads to two digits, e.g. 7 becomes "07".
                if (value < 10) message.Append(zero);     message.Append(value);
                
                value = dateTime.Minute;
                if (value < 10) message.Append(zero);     message.Append(value);
                
                value = dateTime.Second;
                if (value < 10) message.Append(zero);     message.Append(value);

                message.Append('.');

                value = dateTime.Millisecond;
                // Zero-pads to three digits, e.g. 5 becomes "005" and 42 becomes "042".
                if (value < 100) message.Append(zero);
                if (value < 10)  message.Append(zero);    message.Append(value);

                message.Append(space);

                if (showDeltaStartup) 
                {
                    long ticks = (dateTime.Ticks - firstTimeStamp);
                    // Milliseconds since the first message, right-aligned in 6 columns. Larger
                    // values widen the field instead of being cut.
                    message.AppendFormat("{0,6:D} ", (ticks / TimeSpan.TicksPerMillisecond));
                }

                if (showDeltaPrevious) 
                {
                    long ticks = (dateTime.Ticks - previousTimeStamp);
                    // The previous-time baseline advances only while this delta is shown.
                    previousTimeStamp = dateTime.Ticks;
                    message.AppendFormat("{0,4:D} ", (ticks / TimeSpan.TicksPerMillisecond));
                }

                if (showThreadName && !string.IsNullOrEmpty(threadName))
                {
                    message.Append(threadName);
                    message.Append(colon);
                }

                // The classifying characters, a single character per indication.
                message.Append(classify);

                message.Append(description);
            }
            else 
            {
                // Original layout standard.
                String dateAndtime = dateTime.ToString((useHighResolutionTimeStamp) ? "yyyyMMdd-HHmmss.ffffff" : "yyyyMMdd-HHmmss.fff");
                message.Append(dateAndtime);
                message.Append(colonBracket);
                // The detailed layout shows as "[originator, eventId]"; the short layout omits
                // both.
                message.Append(originator);
                message.Append(comma);
                message.Append(eventId);
                message.Append(bracketColon);

                // Only add thread name when set.
                if (showThreadName && !String.IsNullOrEmpty(threadName))
                {
                    message.Append(threadName);
                    message.Append(colon);
                }

                message.Append(classify);
                message.Append(description);
            }


            return message.ToString();
        }

        /// <summary>
        /// Log a generic message that should only be sent to the user interface if a specific debug mode is activated.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogInfo(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, info, description);
            standardLog.AddMessage(message);
        }

        /// <summary>
        /// Log a generic message that should always be sent to the user interface.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogInfoAlways(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, infoAlways, description);
            standardLog.AddMessage(message);
        }

        /// <summary>
        /// Log a generic message that indicates a warning.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogWarning(int originator, int eventId, string threadName, string description)
        {
            // Written to the main log first, then to the error log. The two writes are not atomic
            // together, so other threads' lines can fall between them.
            string message = ComposeMessage(originator, eventId, threadName, errorWarning, description);
            standardLog.AddMessage(message);
            errorLog.AddMessage(message);
        }

        /// <summary>
        /// Log a generic message that indicates an error that can be corrected by direct user action.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogUserRecoverableError(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, errorUserRecoverable, description);
            standardLog.AddMessage(message);
            errorLog.AddMessage(message);
        }

        /// <summary>
        /// Log a generic message that indicates an error that cannot be corrected,
        /// possibly by restarting the system or intervening at program level. In any case this error will have alerted an administrator.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogNonRecoverableError(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, errorNonRecoverable, description);
            standardLog.AddMessage(message);
            errorLog.AddMessage(message);
        }

        /// <summary>
        /// Log a generic message that indicates a fatal error that will exit the process.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogFatalError(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, errorFatal, description);
            standardLog.AddMessage(message);
            errorLog.AddMessage(message);
        }

        /// <summary>
        /// Indicates the processing of a command or request has succeeded.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogSuccess(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, completedSuccess, description);
            standardLog.AddMessage(message);
        }

        /// <summary>
        /// Indicates the processing of a command or request has been cancelled.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogCancelled(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, completedCancelled, description);
            standardLog.AddMessage(message);
        }

        /// <summary>
        /// Indicates the processing of a command or request has failed.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogFailed(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, completedFailed, description);
            standardLog.AddMessage(message);
        }

        /// <summary>
        /// Indicates the processing of a test has failed.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogTestError(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, testResultFailed, description);
            standardLog.AddMessage(message);
        }

        /// <summary>
        /// Indicates the processing of a test was successful
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">An arbitrary description</param>
        public void LogTestSuccess(int originator, int eventId, string threadName, string description)
        {
            string message = ComposeMessage(originator, eventId, threadName, testResultSuccess, description);
            standardLog.AddMessage(message);
        }

        /// <summary>
        /// Log a generic statistics message, usually reporting the amount of time a task has required at exit.
        /// </summary>
        /// <param name="originator">The OID of the module that logs the message</param>
        /// <param name="eventId">The type of message that is logged, also defined by the logging originator</param>
        /// <param name="threadName">The unique name of the thread that logs</param>
        /// <param name="description">A statistics message</param>
        public void LogStatistics(int originator, int eventId, string threadName, string description)
        {
            // Only the short layout trims statistics text; the detailed layout keeps the full
            // description.
            if (shortLogFormat && (description != null))
            {
                // Omit the detailed Thread ID information line.
                int i = description.IndexOf("\nThread ID : ");
                // A match at index 0 or 1 leaves the description whole.
                if (i > 1)
                {
                    description = description.Substring(0, i);
                }
            }

            string message = ComposeMessage(originator, eventId, threadName, statistic, description);
            statisticsLog.AddMessage(message);
        }
    }
}

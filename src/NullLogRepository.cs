/*
 * Implements ILogging with an empty body in every method. Choosing it discards every message:
 * nothing is composed, written to a file or echoed to the console, and no file or directory is
 * created.
 */
using Zentevik.EvvaVex.Public.Interfaces.Log;

namespace Zentevik.EvvaVex.Private.Services.FileLogRepository
{
    /// <summary>
    /// This dummy implementation implements the ILogging interface and does absolutely nothing.
    /// It enables our business software to run on systems that virtually have no diskspace.
    /// </summary>
    public sealed class NullLogRepository : ILogging
    {
        /// <summary>
        /// All arguments are ignored, so null descriptions or thread names have no effect.
        /// </summary>
        public void LogInfo(int originator, int eventId, string threadName, string description)
        {
        }

        public void LogInfoAlways(int originator, int eventId, string threadName, string description)
        {
        }

        /// <summary>
        /// Unlike FileLogRepository, which copies errors to a separate error log, this
        /// implementation leaves no record of fatal or other errors.
        /// </summary>
        public void LogFatalError(int originator, int eventId, string threadName, string description)
        {
        }

        public void LogNonRecoverableError(int originator, int eventId, string threadName, string description)
        {
        }

        public void LogUserRecoverableError(int originator, int eventId, string threadName, string description)
        {
        }

        public void LogWarning(int originator, int eventId, string threadName, string description)
        {
        }

        public void LogSuccess(int originator, int eventId, string threadName, string description)
        {
        }

        public void LogCancelled(int originator, int eventId, string threadName, string description)
        {
        }

        public void LogFailed(int originator, int eventId, string threadName, string description)
        {
        }

        public void LogTestSuccess(int originator, int eventId, string threadName, string description)
        {
        }

        public void LogTestError(int originator, int eventId, string threadName, string description)
        {
        }

        /// <summary>
        /// Statistics are dropped as well; no statistics file is opened.
        /// </summary>
        public void LogStatistics(int originator, int eventId, string threadName, string description)
        {
        }
    }
}

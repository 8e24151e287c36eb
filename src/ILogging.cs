namespace Zentevik.EvvaVex.Public.Interfaces.Log
{
    /// <summary>
    /// The logging service. Each message carries the OID of the module that logs it, an event id
    /// defined by that module, the name of the logging thread and an arbitrary description.
    /// </summary>
    public interface ILogging
    {
        void LogInfo(int originator, int eventId, string threadName, string description);

        void LogInfoAlways(int originator, int eventId, string threadName, string description);

        void LogFatalError(int originator, int eventId, string threadName, string description);

        void LogNonRecoverableError(int originator, int eventId, string threadName, string description);

        void LogUserRecoverableError(int originator, int eventId, string threadName, string description);

        void LogWarning(int originator, int eventId, string threadName, string description);

        void LogSuccess(int originator, int eventId, string threadName, string description);

        void LogCancelled(int originator, int eventId, string threadName, string description);

        void LogFailed(int originator, int eventId, string threadName, string description);

        void LogTestSuccess(int originator, int eventId, string threadName, string description);

        void LogTestError(int originator, int eventId, string threadName, string description);

        void LogStatistics(int originator, int eventId, string threadName, string description);
    }
}

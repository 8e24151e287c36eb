using System.Threading;
using Zentevik.EvvaVex.Private.Services.FileLogRepository;
using Zentevik.EvvaVex.Public.Interfaces.Log;

namespace Example
{
    /// <summary>
    /// Logs each command-line argument, or a warning when there is none, and ends with one
    /// statistics line. Settings are read from settings.ini in the working directory.
    /// </summary>
    public static class Program
    {
        private const int OID = 50100;

        public static void Main(string[] args)
        {
            Thread.CurrentThread.Name = "main";
            ILogging log = new FileLogRepository();

            foreach (string arg in args)
            {
                log.LogInfo(OID, 1, "main", arg);
            }
            if (args.Length == 0)
            {
                log.LogWarning(OID, 2, "main", "no message given");
            }

            // The short layout drops the Thread ID line of a statistics message.
            int count = (args.Length == 0) ? 1 : args.Length;
            log.LogStatistics(OID, 3, "main", "Logged " + count + " messages\nThread ID : " + Thread.CurrentThread.ManagedThreadId);
        }
    }
}

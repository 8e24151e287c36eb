/*
 * Drives the library in-process through one FileLogRepository, opened when the class loads in a
 * temporary working directory without settings.ini, so all defaults apply. It then reads the log,
 * error and statistics files to check where each kind of message lands and in what words. Every
 * test writes through the same repository into the same files, so each tags its messages with its
 * own thread name and filters by it. Lines also serves ExampleTests.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Services.FileLogRepository;
using Zentevik.EvvaVex.Public.Interfaces.Log;

// The library's own calls, in one class so they run one after another in a working directory
// of their own, with no settings.ini: the defaults.
public class LibraryTests
{
    /// <summary>
    /// Static fields initialize in text order, so dir is set before Open uses it.
    /// </summary>
    private static readonly string dir = Directory.CreateTempSubdirectory().FullName;
    private static readonly ILogging log = Open();

    private static ILogging Open()
    {
        // This changes the current directory of the whole test process; the repository resolves
        // its log directory relative to it and does not create it, hence the next line.
        Directory.SetCurrentDirectory(dir);
        Directory.CreateDirectory("log");
        return new FileLogRepository();
    }

    // The writers stay open, so the files are read with ReadWrite sharing.
    internal static string[] Lines(string path)
    {
        // The repository keeps its files open for writing, so a reader without ReadWrite sharing
        // would fail to open them.
        using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            // Every line ends in a newline, so Split leaves a trailing empty entry: "a\r\nb\r\n"
            // gives a, b and "" and SkipLast keeps a, b; an empty file gives none.
            return reader.ReadToEnd().Split(Environment.NewLine).SkipLast(1).ToArray();
        }
    }

    // The lines of one file that a thread name marks, without their 21 characters of time.
    private static string[] Logged(string path, string thread)
    {
        // The stamp "yyyyMMdd-HHmmss.fff: " is 8+1+6+1+3+2 = 21 characters.
        return Lines(path).Where(l => l.Contains(": " + thread + ": ")).Select(l => l.Substring(21)).ToArray();
    }

    /// <summary>
    /// Recomputed on each use; the file name holds the process id and opening time.
    /// </summary>
    private static string MainLog => Directory.GetFiles(Path.Combine(dir, "log"), "log-*.txt").Single();
    private static readonly string ErrorLog = Path.Combine(dir, "log", "error.txt");
    private static readonly string StatLog = Path.Combine(dir, "log", "stat.txt");

    [Fact]
    public void OrdinaryMessagesGoToTheMainLogOnly()
    {
        log.LogInfo(7, 1, "plain", "a");
        log.LogInfoAlways(7, 2, "plain", "a");
        log.LogSuccess(7, 3, "plain", "a");
        log.LogCancelled(7, 4, "plain", "a");
        log.LogFailed(7, 5, "plain", "a");
        log.LogTestSuccess(7, 6, "plain", "a");
        log.LogTestError(7, 7, "plain", "a");

        Assert.Matches(@"^\d{8}-\d{6}\.\d{3}: \[7, 1\]: plain: Info: a$", Lines(MainLog).First(l => l.Contains("plain")));
        // Labels are compared exactly, the double space after "Test result:" included.
        Assert.Equal(new[] { "[7, 1]: plain: Info: a", "[7, 2]: plain: InfoAlways: a", "[7, 3]: plain: Completed: Success: a",
            "[7, 4]: plain: Completed: Cancelled: a", "[7, 5]: plain: Completed: Failed: a",
            "[7, 6]: plain: Test result:  Success: a", "[7, 7]: plain: Test result: Failed: a" }, Logged(MainLog, "plain"));
        Assert.Empty(Logged(ErrorLog, "plain"));
        Assert.Empty(Logged(StatLog, "plain"));
    }

    [Fact]
    public void WarningsAndErrorsGoToTheMainLogAndTheErrorLog()
    {
        log.LogWarning(7, 1, "errors", "a");
        log.LogUserRecoverableError(7, 2, "errors", "a");
        log.LogNonRecoverableError(7, 3, "errors", "a");
        log.LogFatalError(7, 4, "errors", "a");

        Assert.Equal(new[] { "[7, 1]: errors: Warning: a", "[7, 2]: errors: Error: UserRecoverable: a",
            "[7, 3]: errors: Error: NonRecoverable: a", "[7, 4]: errors: Error: Fatal: a" }, Logged(MainLog, "errors"));
        // Whole lines are compared, time stamps included, so the error log holds identical copies.
        Assert.Equal(Lines(MainLog).Where(l => l.Contains("errors")), Lines(ErrorLog).Where(l => l.Contains("errors")));
        Assert.Empty(Logged(StatLog, "errors"));
    }

    [Fact]
    public void StatisticsGoToTheStatisticsLogOnlyAndKeepTheThreadIdInTheDetailedLayout()
    {
        log.LogStatistics(7, 1, "stats", "took 5 ms\nThread ID : 9");

        string[] stat = Lines(StatLog);
        int i = Array.FindIndex(stat, l => l.Contains(": stats: "));
        Assert.EndsWith(": [7, 1]: stats: Statistic: took 5 ms", stat[i]);
        // In the detailed layout the text after the newline becomes the next line, with no time
        // stamp.
        Assert.Equal("Thread ID : 9", stat[i + 1]);
        Assert.Empty(Logged(MainLog, "stats"));
        Assert.Empty(Logged(ErrorLog, "stats"));
    }

    [Fact]
    public void EachNewLogFileShiftsTheEarlierVersionsUp()
    {
        string name = Path.Combine(Directory.CreateTempSubdirectory().FullName, "v.txt");
        for (int run = 0; run < 5; run++)
        {
            // With a limit of 4, five runs leave run 4 in the file and runs 3, 2 and 1 in .0, .1
            // and .2; run 0 is dropped.
            new LogFile(name, false, false, 4).AddMessage("run " + run);
        }

        Assert.Equal(new[] { "run 4", "run 3", "run 2", "run 1" },
            new[] { name, name + ".0", name + ".1", name + ".2" }.Select(f => Lines(f).Single()));
        Assert.False(File.Exists(name + ".3"));

        // A plain file name opens in the working directory.
        new LogFile("plain.txt", false, false, 1).AddMessage("plain");
        // Lands in dir because Open made it the current directory.
        Assert.Equal("plain", Lines(Path.Combine(dir, "plain.txt")).Single());

        // A failed rotation leaves the log without its file and keeps the previous run's file.
        File.Delete(name + ".0");
        // A directory where .0 belongs makes shifting the versions fail.
        Directory.CreateDirectory(name + ".0");
        new LogFile(name, false, false, 4).AddMessage("run 5");
        Assert.Equal("run 4", Lines(name).Single());
    }

    [Fact]
    public void NullRepositoryWritesNothingAnywhere()
    {
        // Each path joined with its length, so a new file or a longer one changes the snapshot.
        string[] before = Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => f + new FileInfo(f).Length).ToArray();
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // Any console echo would be caught here; the finally restores the real writer even if a
        // call throws.
        Console.SetOut(output);
        try
        {
            ILogging nothing = new NullLogRepository();
            nothing.LogInfo(7, 1, "null", "a");
            nothing.LogInfoAlways(7, 1, "null", "a");
            nothing.LogFatalError(7, 1, "null", "a");
            nothing.LogNonRecoverableError(7, 1, "null", "a");
            nothing.LogUserRecoverableError(7, 1, "null", "a");
            nothing.LogWarning(7, 1, "null", "a");
            nothing.LogSuccess(7, 1, "null", "a");
            nothing.LogCancelled(7, 1, "null", "a");
            nothing.LogFailed(7, 1, "null", "a");
            nothing.LogTestSuccess(7, 1, "null", "a");
            nothing.LogTestError(7, 1, "null", "a");
            nothing.LogStatistics(7, 1, "null", "a");
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Empty(output.ToString());
        Assert.Equal(before, Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => f + new FileInfo(f).Length));
    }
}

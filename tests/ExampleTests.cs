/*
 * Runs the built Example program as a child process, each time in a new temporary working
 * directory that Start first fills with the settings.ini, log directory and marker entries a test
 * asks for. Start waits for the exit, demands exit code 0 and returns a Run holding the log path,
 * the captured standard output and the process id. Tests then check file names, file contents and
 * how often a text was echoed to the console. No two runs share a directory, so no test sees
 * another's settings or logs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Settings, markers and console-only runs: the built example in a working directory of its own.
public class ExampleTests
{
    /// <summary>
    /// The outcome of one run; MainLog throws unless exactly one log-*.txt file exists.
    /// </summary>
    private class Run
    {
        public string Log;
        public string Output;
        public int Pid;
        public string MainLog => Path.GetFileName(Directory.GetFiles(Log, "log-*.txt").Single());
        public string[] Lines(string name) => LibraryTests.Lines(Path.Combine(Log, name));
        /// <summary>
        /// Regex.Escape makes the text match literally, so "[" or "." in it count as themselves.
        /// </summary>
        public int Count(string text) => Regex.Matches(Output, Regex.Escape(text)).Count;
    }

    // A marker ending in "/" is made as a directory; settings null leaves settings.ini out.
    private static Run Start(string settings, bool logDirectory, string[] markers, params string[] args)
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string log = Path.Combine(dir, "log");
        if (settings != null) File.WriteAllText(Path.Combine(dir, "settings.ini"), settings);
        // Passing false lets a test see what happens when the log directory is missing.
        if (logDirectory) Directory.CreateDirectory(log);
        foreach (string marker in markers)
        {
            if (marker.EndsWith("/")) Directory.CreateDirectory(Path.Combine(log, marker));
            else File.WriteAllText(Path.Combine(log, marker), "");
        }

        // The Example executable sits next to the test assembly; the working directory decides
        // which settings.ini and log directory it uses.
        ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Example"))
        {
            WorkingDirectory = dir,
            RedirectStandardOutput = true
        };
        foreach (string arg in args) start.ArgumentList.Add(arg);
        using (Process process = Process.Start(start))
        {
            // Output is read to the end before waiting, since a child blocked on a full output
            // pipe would never exit.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return new Run { Log = log, Output = output, Pid = process.Id };
        }
    }

    [Fact]
    public void OpensAMainLogNamedAfterProcessAliasPidAndTime()
    {
        // With processAlias demo, the file name expected is
        // log-Example-demo-<pid>-<date>-<time>.<ms>.txt; the captured stamp must also open the
        // first logged line.
        Run run = Start("[System]\nprocessAlias = demo\n", true, new string[0], "first");

        Match name = Regex.Match(run.MainLog, @"^log-Example-demo-" + run.Pid + @"-(\d{8}-\d{6}\.\d{3})\.txt$");
        Assert.True(name.Success, run.MainLog);
        Assert.Equal(new[] { "", "MIP.NET", "(c) Contoso Systems 2001 - 2010", "", name.Groups[1].Value + ": main: ==== Opened log repository ====" },
            run.Lines(run.MainLog).Take(5));
        // error.txt exists even though this run logs no warning.
        Assert.True(File.Exists(Path.Combine(run.Log, "error.txt")) && File.Exists(Path.Combine(run.Log, "stat.txt")));
        Assert.StartsWith(Environment.NewLine + "MIP.NET", run.Output);
        Assert.Equal(1, run.Count("==== Opened log repository ===="));
    }

    [Fact]
    public void WithoutSettingsOrArgumentsTheWarningGoesToBothLogsAndIsEchoedOnce()
    {
        Run run = Start(null, true, new string[0]);

        string warning = run.Lines(run.MainLog).Single(l => l.Contains("Warning"));
        // Program logs its warning as event 2 under its own OID on thread "main".
        Assert.Matches(@"^\d{8}-\d{6}\.\d{3}: \[50100, 2\]: main: Warning: no message given$", warning);
        // error.txt holds the identical line, time stamp included.
        Assert.Equal(new[] { warning }, run.Lines("error.txt"));
        Assert.Equal(1, run.Count("Warning: no message given"));
    }

    [Fact]
    public void ShortLayoutShowsTheDeltasHidesTheThreadAndCutsStatistics()
    {
        Run run = Start("[Logging]\nshortLogFormat = true\nshowDeltaStartup = true\nshowDeltaPrevious = true\n", true, new string[0], "a");

        Assert.Matches(@"^\d{6}\.\d{3}      0    0 I a$", run.Lines(run.MainLog).Last());
        // Single shows the Thread ID part after the newline is not written as a line of its own.
        Assert.Matches(@"^\d{6}\.\d{3} +\d+ +\d+ S Logged 1 messages$", run.Lines("stat.txt").Single());
    }

    [Fact]
    public void ASettingThatIsNoBooleanLeavesTheDefault()
    {
        // "yes" fails bool.TryParse, so the detailed layout stays while the other two settings
        // take effect.
        Run run = Start("[Logging]\nshortLogFormat = yes\nshowThreadName = false\nuseHighResolutionTimeStamp = true\n", true, new string[0], "a");

        // No thread name, and six digits after the seconds instead of three.
        Assert.Matches(@"^\d{8}-\d{6}\.\d{6}: \[50100, 1\]: Info: a$", run.Lines(run.MainLog).Last());
    }

    [Fact]
    public void MarkerFilesAndFoldersSwitchTheConsoleEcho()
    {
        // A directory serves as a marker just as a file does.
        Run mainOnly = Start(null, true, new[] { "tty_is_off", "log_tty_is_on/" });
        Assert.Equal(1, mainOnly.Count("Opened log repository"));
        Assert.Equal(1, mainOnly.Count("Warning: no message given"));
        Assert.Equal(0, mainOnly.Count("Statistic"));

        Run errorAndStat = Start(null, true, new[] { "log_tty_is_off", "error_tty_is_on" });
        Assert.Equal(0, errorAndStat.Count("Opened log repository"));
        Assert.Equal(1, errorAndStat.Count("Warning: no message given"));
        Assert.Equal(1, errorAndStat.Count("Statistic"));
    }

    [Fact]
    public void ConsoleOnlyCreatesNoFile()
    {
        Run run = Start("[System]\nlogToConsoleOnly = true\n", true, new string[0], "a");

        Assert.Empty(Directory.GetFileSystemEntries(run.Log));
        Assert.Equal(1, run.Count("Info: a"));
    }

    [Fact]
    public void AMissingLogDirectoryIsReportedOnceAndLoggingGoesOnToTheConsole()
    {
        // With no log directory and no settings, the default relative path "log" is missing.
        Run run = Start(null, false, new string[0], "a");

        Assert.Equal(1, run.Count("Logging initialize failed: directory "));
        Assert.Contains("log doesn't exist.", run.Output);
        Assert.Equal(1, run.Count("Info: a"));
        // The library does not create the directory.
        Assert.False(Directory.Exists(run.Log));
    }
}

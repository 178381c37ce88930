using System.Diagnostics;
using MahoLator.Game.Models;
using MahoTrans.Abstractions;
using MahoTrans.Runtime;
using osu.Framework.Logging;

namespace MahoLator.Game.Toolkits.Loggers;

/// <summary>
/// Collects the JVM's debug events and exceptions for the log panel and forwards them to a file, the
/// console or the CLR debugger as the three forward-logs settings say. Called on the JVM thread.
/// </summary>
public class MLLogger : ILogger
{
    /// <summary>
    /// Every entry so far. Readers and writers lock on the logger itself.
    /// </summary>
    public readonly List<LogEntry> List = new();

    public event Action<LogEntry>? OnNewEntry;

    private readonly bool toFile;
    private readonly bool toConsole;
    private readonly bool toClrDebugger;
    private readonly string fileName;
    private StreamWriter? file;

    public MLLogger(MLConfig config, RuntimeMIDletInfo midlet)
    {
        toFile = config.Get<bool>(MLGlobalSetting.ForwardLogsToFile);
        toConsole = config.Get<bool>(MLGlobalSetting.ForwardLogsToConsole);
        toClrDebugger = config.Get<bool>(MLGlobalSetting.ForwardLogsToClrDebugger);
        fileName = $"midlet-{midlet.JarSHA1}.log";
    }

    public void LogEvent(EventCategory category, string message) => add(new LogEntry
    {
        Type = LogEntryType.Debug,
        DebugCategory = category,
        StringData = $"[{category}] {message}",
    });

    public void LogExceptionThrow(Reference t) => addException(t, true);

    public void LogExceptionCatch(Reference t) => addException(t, false);

    private void addException(Reference t, bool thrown)
    {
        var th = JvmContext.Jvm.Resolve<java.lang.Throwable>(t);
        add(new LogEntry
        {
            Type = LogEntryType.Exception,
            Data = th,
            ExceptionThrow = thrown,
            StringData = (thrown ? "Exception thrown: " : "Exception caught: ") + th,
        });
    }

    private void add(LogEntry entry)
    {
        lock (this)
        {
            List.Add(entry);
            forward(entry.StringData);
        }

        OnNewEntry?.Invoke(entry);
    }

    private void forward(string line)
    {
        if (toConsole)
            Console.WriteLine(line);
        if (toClrDebugger)
            Debug.WriteLine(line);
        // The logs folder exists only while a host is set up.
        if (toFile && Logger.Storage is { } logs)
        {
            // Opened on the first entry, in the logs folder next to the program's own logs.
            file ??= new StreamWriter(logs.GetStream(fileName, FileAccess.Write, FileMode.Append)) { AutoFlush = true };
            file.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {line}");
        }
    }
}

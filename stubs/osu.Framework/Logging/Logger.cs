// Stand-in for the engine's Logger: appends lines to "<target>.log" in Logger.Storage (the logs folder the host sets).
using osu.Framework.Platform;

namespace osu.Framework.Logging;

public enum LoggingTarget
{
    Runtime,
    Network,
}

public enum LogLevel
{
    Verbose,
    Error,
}

public static class Logger
{
    private static readonly object write_lock = new();

    /// <summary>The folder log files go to. Lines logged while it is null are dropped.</summary>
    public static Storage? Storage { get; set; }

    public static void Log(string message, LoggingTarget target = LoggingTarget.Runtime, LogLevel level = LogLevel.Verbose) =>
        write(target, level, message);

    public static void Error(Exception? e, string description, LoggingTarget target = LoggingTarget.Runtime, bool recursive = false)
    {
        string text = e == null ? description : $"{description}\n{(recursive ? e.ToString() : $"{e.GetType()}: {e.Message}\n{e.StackTrace}")}";
        write(target, LogLevel.Error, text);
    }

    private static void write(LoggingTarget target, LogLevel level, string message)
    {
        var storage = Storage;
        if (storage == null) return;

        string stamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        string lines = string.Concat(message.Split('\n').Select(l => $"{stamp} [{level.ToString().ToLowerInvariant()}]: {l.TrimEnd('\r')}\n"));

        lock (write_lock)
        {
            using var stream = storage.GetStream($"{target.ToString().ToLowerInvariant()}.log", FileAccess.Write, FileMode.Append);
            using var writer = new StreamWriter(stream);
            writer.Write(lines);
        }
    }
}

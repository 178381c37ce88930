using MahoTrans.Abstractions;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Toolkits.Loggers;

/// <summary>
/// One line of the MIDlet's runtime log. For exceptions, <see cref="Data"/> holds the
/// java.lang.Throwable and <see cref="ExceptionThrow"/> tells a throw from a catch.
/// </summary>
public class LogEntry
{
    public LogEntryType Type;
    public string StringData = string.Empty;
    public EventCategory DebugCategory;
    public object? Data;
    public bool ExceptionThrow;

    public IconUsage GetIcon() => Type switch
    {
        LogEntryType.Print => FontAwesome.Solid.Terminal,
        LogEntryType.Debug => FontAwesome.Solid.InfoCircle,
        _ => ExceptionThrow ? FontAwesome.Solid.ExclamationTriangle : FontAwesome.Solid.ExclamationCircle,
    };
}

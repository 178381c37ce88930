/*
 * Sorts log entries into printed output, debug messages or exceptions.
 */
using MahoTrans.Runtime;

namespace MahoLator.Game.Toolkits.Loggers;

public enum LogEntryType
{
    Print,
    Debug,
    Exception,
}

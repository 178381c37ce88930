/*
 * Chooses where records come from: persistent storage, temporary memory, or a file.
 */
using System.ComponentModel;

namespace MahoLator.Game.Models;

public enum RecordSource
{
    [Description("Storage-based")]
    StorageBased,

    [Description("Temporary in-memory")]
    TempInMem,

    [Description("Load from file")]
    FromFile
}

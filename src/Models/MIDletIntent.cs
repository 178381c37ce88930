using MahoTrans.ToolkitImpls.Rms;

namespace MahoLator.Game.Models;

/// <summary>
/// Launch options handed to the loader. A plain launch runs the JVM at once on the stored record
/// store with an empty timeline.
/// </summary>
public class MIDletIntent(RuntimeMIDletInfo midlet)
{
    public RuntimeMIDletInfo MIDlet { get; } = midlet;

    public bool HeapTracing { get; set; }

    /// <summary>
    /// False stops in the debugger before the first instruction.
    /// </summary>
    public bool AutoJvmRun { get; set; } = true;

    public bool RtaMode { get; set; }

    /// <summary>
    /// Null means the storage-backed store.
    /// </summary>
    public ISnapshotableRecordStore? RecordStore { get; set; }

    /// <summary>
    /// A timeline to replay; null starts with an empty one.
    /// </summary>
    public byte[]? TimelineBlob { get; set; }
}

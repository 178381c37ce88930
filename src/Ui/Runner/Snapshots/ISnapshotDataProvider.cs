/*
 * Names the streams a snapshot holds, from JVM state to the timeline.
 */
using System.IO;

namespace MahoLator.Game.Ui.Runner.Snapshots;

public enum SnapshotStream
{
    Jvm,
    Info,
    Screenshot,
    Display,
    Skia,
    Media,
    Records,
    Callbacks,
    Timeline,
}

/// <summary>
/// Reads and writes each named stream either as a Stream or as a whole byte array.
/// </summary>
public interface ISnapshotDataProvider
{
    Stream ReadStream(SnapshotStream stream);
    Stream WriteStream(SnapshotStream stream);
    byte[] ReadData(SnapshotStream stream);
    void WriteData(SnapshotStream stream, byte[] data);
}

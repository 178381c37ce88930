/*
 * Maps each SnapshotStream value to the fixed file name it is stored under; a value without a
 * mapping throws ArgumentException.
 */
using System;

namespace MahoLator.Game.Ui.Runner.Snapshots;

public static class SnapshotFileNameProvider{
    /// <summary>
    /// Declared as an extension, so callers write stream.GetFileName().
    /// </summary>
    public static string GetFileName(this SnapshotStream stream) => stream switch{
        SnapshotStream.Jvm => "jvm.zip",
        SnapshotStream.Info => "info.json",
        SnapshotStream.Screenshot => "icon.png",
        SnapshotStream.Display => "display.zip",
        SnapshotStream.Skia => "skia.zip",
        SnapshotStream.Media => "media.bin",
        SnapshotStream.Records => "rms.mlrs",
        SnapshotStream.Callbacks => "callbacks.json",
        SnapshotStream.Timeline => "events.mltl",
        _ => throw new ArgumentException(),
    };
}

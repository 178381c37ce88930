/*
 * Stores snapshot streams as files in a framework Storage, one file per stream named by
 * GetFileName.
 */
using System.IO;
using osu.Framework.Extensions;
using osu.Framework.Platform;

namespace MahoLator.Game.Ui.Runner.Snapshots;

public class StorageSnapshot : ISnapshotDataProvider{
    private readonly Storage _storage;

    public StorageSnapshot(Storage storage){
        _storage = storage;
    }

    /// <summary>
    /// The caller owns the returned stream and must dispose it.
    /// </summary>
    public Stream ReadStream(SnapshotStream stream)
        => _storage.OpenRead(stream.GetFileName());

    /// <summary>
    /// FileMode.Create truncates an existing file, so each write replaces the previous contents.
    /// </summary>
    public Stream WriteStream(SnapshotStream stream)
        => _storage.GetStream(stream.GetFileName(), FileAccess.Write, FileMode.Create);

    public byte[] ReadData(SnapshotStream stream){
        // Unlike ReadStream, the file is closed here once all bytes are read.
        using var file = _storage.OpenRead(stream.GetFileName());
        return file.ReadAllBytesToArray();
    }

    public void WriteData(SnapshotStream stream, byte[] data){
        using var file = _storage.GetStream(stream.GetFileName(), FileAccess.Write, FileMode.Create);
        file.Write(data, 0, data.Length);
    }
}

/*
 * Keeps snapshot streams in memory as byte arrays, one slot per SnapshotStream value, indexed by
 * the enum's integer value. Data written through WriteStream is buffered and stored only when that
 * stream is disposed. AsReadOnly wraps the same slot array in a provider that can read but throws
 * on every write.
 */
using System.Linq;
using System;
using System.IO;

namespace MahoLator.Game.Ui.Runner.Snapshots;

public class MemorySnapshot : ISnapshotDataProvider{
    private readonly byte[][] _storage;

    public MemorySnapshot(){
        var streams = from stream in Enum.GetValues<SnapshotStream>()
            select (int)stream;
        // Sized to the largest enum value plus one, so every value is a valid index even if values
        // are not contiguous; unwritten slots stay null.
        _storage = new byte[streams.Max()+1][];
    }

    public Stream ReadStream(SnapshotStream stream){
        var data = _storage[(int)stream];
        // A null slot means the stream was never written, reported the same way as a missing file.
        if(data == null)
            throw new FileNotFoundException();
        return new MemoryStream(data, false);
    }

    public Stream WriteStream(SnapshotStream stream)
        => new WriteOnDisposalStream(this, stream);

    public byte[] ReadData(SnapshotStream stream){
        var data = _storage[(int)stream];
        if(data == null)
            throw new FileNotFoundException();
        return data;
    }

    public void WriteData(SnapshotStream stream, byte[] data){
        // Stores the given array itself, so later changes the caller makes to it show up in reads.
        _storage[(int)stream] = data;
    }

    /// <summary>
    /// Passes the same slot array, so later writes to this snapshot are visible through the
    /// read-only view.
    /// </summary>
    public ReadOnlyMemorySnapshot AsReadOnly() => new(_storage);

    private class WriteOnDisposalStream(MemorySnapshot snapshot, SnapshotStream target)
        : MemoryStream{

        /// <summary>
        /// Copies the buffered bytes into the owning snapshot on dispose; a write stream that is
        /// never disposed stores nothing.
        /// </summary>
        protected override void Dispose(bool disposing){
            snapshot.WriteData(target, ToArray());
            base.Dispose(disposing);
        }
    }
}

public class ReadOnlyMemorySnapshot : ISnapshotDataProvider{
    private readonly byte[][] _storage;

    public ReadOnlyMemorySnapshot(byte[][] data){
        var streams = from stream in Enum.GetValues<SnapshotStream>()
            select (int)stream;
        var max = streams.Max()+1;
        // Rejects arrays of any other length, so indexing by any enum value stays in range.
        if(data.Length != max)
            throw new ArgumentException();
        _storage = data;
    }

    public Stream ReadStream(SnapshotStream stream){
        var data = _storage[(int)stream];
        if(data == null)
            throw new FileNotFoundException();
        return new MemoryStream(data, false);
    }

    public Stream WriteStream(SnapshotStream stream) => throw new InvalidOperationException();

    public byte[] ReadData(SnapshotStream stream){
        var data = _storage[(int)stream];
        if(data == null)
            throw new FileNotFoundException();
        return data;
    }

    public void WriteData(SnapshotStream stream, byte[] data) => throw new InvalidOperationException();
}

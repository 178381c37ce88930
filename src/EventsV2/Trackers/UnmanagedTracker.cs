/*
 * Snapshots a tracker's events as their raw in-memory bytes after a little-endian 4-byte length,
 * and restores them by reinterpreting a byte array as events.
 */
using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace MahoLator.Game.EventsV2.Trackers;

public abstract class UnmanagedTracker<T> : Tracker<T> where T : unmanaged, ITrackerEvent<T>
{
    public override void TakeSnapshot(Stream stream)
    {
        // replaces BinaryFormatter.Serialize
        var span = MemoryMarshal.AsBytes(CollectionsMarshal.AsSpan(Events));

        Span<byte> l = stackalloc byte[4];

        BinaryPrimitives.WriteInt32LittleEndian(l, span.Length);
        stream.Write(l);

        stream.Write(span);
    }

    public override void ApplySnapshot(byte[] data)
    {
        // replaces BinaryFormatter.Deserialize
        var span = MemoryMarshal.Cast<byte, T>(new ReadOnlySpan<byte>(data));
        // The whole list is replaced at once, so listeners get one complex change instead of
        // per-index notifications.
        Events.Clear();
        Events.AddRange(span);
        NotifyChange();
    }
}

// Stands in for the JVM library: its own toolkits (in-memory record store and its file format, stub logger, clocks).
using System.Text;
using MahoTrans.Abstractions;

namespace MahoTrans.ToolkitImpls.Rms
{
    public interface ISnapshotableRecordStore : IRecordStore
    {
        VirtualRms TakeSnapshot();
    }

    /// <summary>Record stores in memory: record id i+1 is item i of its store's list, null once deleted.</summary>
    public class VirtualRms : ISnapshotableRecordStore
    {
        public readonly SortedDictionary<string, List<byte[]>> Storage;

        public VirtualRms() : this(new SortedDictionary<string, List<byte[]>>())
        {
        }

        public VirtualRms(SortedDictionary<string, List<byte[]>> storage) => Storage = storage;

        public string[] ListStores()
        {
            lock (Storage)
                return Storage.Keys.ToArray();
        }

        public bool OpenStore(string name, bool createIfNotExists)
        {
            lock (Storage)
                return Storage.ContainsKey(name) || (createIfNotExists && Storage.TryAdd(name, new()));
        }

        public void CloseStore(string name)
        {
        }

        public bool DeleteStore(string name)
        {
            lock (Storage)
                return Storage.Remove(name);
        }

        public int AddRecord(string name, ReadOnlySpan<byte> data)
        {
            lock (Storage)
            {
                var id = GetNextId(name);
                Storage[name].Add(data.ToArray());
                return id;
            }
        }

        public bool DeleteRecord(string name, int id)
        {
            lock (Storage)
            {
                if (!Storage.TryGetValue(name, out var list))
                    return false;
                if (id >= 1 && id <= list.Count)
                    list[id - 1] = null!;
                return true;
            }
        }

        public int GetSize(string name)
        {
            lock (Storage)
                return Storage.TryGetValue(name, out var list) ? list.Sum(x => x?.Length ?? 0) : 0;
        }

        public int? GetSize(string name, int id) => get(name, id)?.Length;

        public byte[]? GetRecord(string name, int id) => get(name, id)?.ToArray();

        private byte[]? get(string name, int id)
        {
            lock (Storage)
                return Storage.TryGetValue(name, out var list) && id >= 1 && id <= list.Count ? list[id - 1] : null;
        }

        public bool SetRecord(string name, int id, ReadOnlySpan<byte> data)
        {
            lock (Storage)
            {
                if (get(name, id) == null)
                    return false;
                Storage[name][id - 1] = data.ToArray();
                return true;
            }
        }

        public int GetNextId(string name)
        {
            lock (Storage)
                return Storage.TryGetValue(name, out var list) ? list.Count + 1 : throw new InvalidOperationException("Attempt to get next ID for non-existing store");
        }

        public int GetCount(string name)
        {
            lock (Storage)
                return Storage.TryGetValue(name, out var list) ? list.Count(x => x != null) : 0;
        }

        public int[] GetAllRecordIds(string name)
        {
            lock (Storage)
                return Storage.TryGetValue(name, out var list) ? Enumerable.Range(1, list.Count).Where(i => list[i - 1] != null).ToArray() : [];
        }

        public int AvailableMemory => 1024 * 1024 * 1024;

        public VirtualRms TakeSnapshot()
        {
            lock (Storage)
                return new VirtualRms(new SortedDictionary<string, List<byte[]>>(Storage.ToDictionary(x => x.Key, x => x.Value.Select(r => r?.ToArray()!).ToList())));
        }
    }

    /// <summary>
    /// The .mlrs file: "MLRS", int32 version 1, int32 store count, then per store its name (length-prefixed UTF-8),
    /// int32 record count and per record an int32 length (-1 for a deleted record) and the bytes. Little-endian.
    /// </summary>
    public static class VirtualRmsUtils
    {
        private const int version = 1;

        public static void Write(VirtualRms rms, Stream s)
        {
            using var w = new BinaryWriter(s, Encoding.UTF8, true);
            w.Write("MLRS"u8);
            w.Write(version);
            var snap = rms.TakeSnapshot().Storage;
            w.Write(snap.Count);
            foreach (var (name, items) in snap)
            {
                w.Write(name);
                w.Write(items.Count);
                foreach (var item in items)
                {
                    w.Write(item?.Length ?? -1);
                    if (item != null)
                        w.Write(item);
                }
            }
        }

        public static VirtualRms Read(Stream s)
        {
            using var r = new BinaryReader(s, Encoding.UTF8, true);
            if (!r.ReadBytes(4).AsSpan().SequenceEqual("MLRS"u8) || r.ReadInt32() != version)
                throw new InvalidDataException("Not a record store file.");
            var storage = new SortedDictionary<string, List<byte[]>>();
            for (var n = r.ReadInt32(); n > 0; n--)
            {
                var name = r.ReadString();
                var items = new List<byte[]>();
                for (var c = r.ReadInt32(); c > 0; c--)
                {
                    var len = r.ReadInt32();
                    items.Add(len < 0 ? null! : r.ReadBytes(len));
                }

                storage.Add(name, items);
            }

            return new VirtualRms(storage);
        }
    }
}

namespace MahoTrans.ToolkitImpls.Stub
{
    /// <summary>Discards every load message.</summary>
    public class StubLogger : ILoadLogger
    {
        public void Log(LoadIssueType type, string className, string message)
        {
        }

        public void ReportLinkProgress(int num, int total, string name)
        {
        }

        public void ReportCompileProgress(int num, int total, string name)
        {
        }
    }
}

namespace MahoTrans.ToolkitImpls.Clocks
{
    /// <summary>Java time is the machine's time; cycles do not matter.</summary>
    public class RealTimeClock : Clock
    {
        private long start;

        public RealTimeClock() => TicksPerCycleStep = TimeSpan.TicksPerMillisecond;

        public override void Init() => start = DateTime.UtcNow.Ticks;
        public override long GetCurrentMs(long currentTick) => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public override long GetCurrentJvmMs(long currentTick) => GetCurrentMs(currentTick);
        public override long GetCurrentClrTicks(long currentCycle) => DateTime.Now.Ticks;
        public override long GetPassedClrTicks(long currentCycle) => start == 0 ? 0 : DateTime.UtcNow.Ticks - start;
    }

    /// <summary>Java time follows the cycle count: each bunch of 1024 cycles is <see cref="Clock.TicksPerCycleStep"/> CLR ticks after the start.</summary>
    public class StrictClock : Clock
    {
        private readonly long startTicks;

        public StrictClock(long ticksPerBunch, long startTicks)
        {
            TicksPerCycleStep = ticksPerBunch;
            this.startTicks = startTicks;
        }

        public override void Init()
        {
        }

        public override long GetCurrentMs(long currentTick) => (GetCurrentClrTicks(currentTick) - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerMillisecond;
        public override long GetCurrentJvmMs(long currentTick) => GetCurrentMs(currentTick);
        public override long GetCurrentClrTicks(long currentCycle) => startTicks + GetPassedClrTicks(currentCycle);
        public override long GetPassedClrTicks(long currentCycle) => currentCycle * TicksPerCycleStep / 1024;
    }
}

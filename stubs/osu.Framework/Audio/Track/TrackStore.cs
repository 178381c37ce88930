// Stand-in for the engine's track store: makes silent tracks of the data its resource store gives; a WAV file's length comes from its header.
using System.Buffers.Binary;
using System.Text;
using osu.Framework.IO.Stores;

namespace osu.Framework.Audio.Track;

public interface ITrackStore : IDisposable
{
    Track? Get(string name);
}

public class TrackStore(IResourceStore<byte[]>? store) : ITrackStore
{
    /// <summary>Length given to data whose format is not read here.</summary>
    public const double UNKNOWN_LENGTH = 1000;

    public Track? Get(string name)
    {
        var data = store?.Get(name);
        return data is null ? null : new Track(lengthOf(data), name);
    }

    private static double lengthOf(byte[] data)
    {
        if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE")
            return UNKNOWN_LENGTH;

        int byteRate = 0;
        for (int pos = 12; pos + 8 <= data.Length;)
        {
            string id = Encoding.ASCII.GetString(data, pos, 4);
            int size = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(pos + 4));
            if (id == "fmt " && pos + 20 <= data.Length)
                byteRate = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(pos + 16));
            else if (id == "data" && byteRate > 0)
                return Math.Min(size, data.Length - pos - 8) * 1000.0 / byteRate;
            pos += 8 + size + (size & 1);
        }

        return UNKNOWN_LENGTH;
    }

    public void Dispose()
    {
    }
}

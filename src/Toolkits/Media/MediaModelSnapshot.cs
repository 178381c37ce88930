/*
 * Holds one media player's state for a snapshot and turns it into bytes and back with BinaryWriter
 * and BinaryReader. The reading constructor must follow Serialize field by field, in the same
 * order and types, or every later field is misread.
 */
using System.Text;
using MahoTrans.Runtime;

namespace MahoLator.Game.Toolkits.Media;

/// <summary>
/// State of one player in a media snapshot. Times: Time in ms of the track, the strict ones in
/// JVM ms.
/// </summary>
public class MediaModelSnapshot
{
    public Reference Object;
    public byte[] TrackData = null!;
    public string ContentType = null!;
    public int LoopsLeft;
    public double Time;
    public int Volume;
    public bool Muted;
    public int HandleId;
    public bool IsPlaying;
    public long StartMediaTimeStrict;
    public long StartClockTimeStrict;
    public bool IsPlayingStrict;

    public MediaModelSnapshot()
    {
    }

    /// <summary>
    /// Reads what Serialize wrote.
    /// </summary>
    public MediaModelSnapshot(byte[] data)
    {
        using var br = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
        HandleId = br.ReadInt32();
        // The stored int becomes a Reference again through its conversion from int; Serialize
        // writes Object.Index here.
        Object = br.ReadInt32();
        // The track is length-prefixed, with a 4-byte count followed by that many bytes, matching
        // the two writes in Serialize.
        TrackData = br.ReadBytes(br.ReadInt32());
        // ReadString expects the 7-bit-encoded length prefix that BinaryWriter puts before the
        // UTF-8 bytes.
        ContentType = br.ReadString();
        LoopsLeft = br.ReadInt32();
        Time = br.ReadDouble();
        Volume = br.ReadInt32();
        Muted = br.ReadBoolean();
        IsPlaying = br.ReadBoolean();
        StartMediaTimeStrict = br.ReadInt64();
        StartClockTimeStrict = br.ReadInt64();
        IsPlayingStrict = br.ReadBoolean();
    }

    public byte[] Serialize()
    {
        using var ms = new MemoryStream();
        using (var bw = new BinaryWriter(ms, Encoding.UTF8))
        {
            bw.Write(HandleId);
            bw.Write(Object.Index);
            bw.Write(TrackData.Length);
            bw.Write(TrackData);
            bw.Write(ContentType);
            bw.Write(LoopsLeft);
            bw.Write(Time);
            bw.Write(Volume);
            bw.Write(Muted);
            bw.Write(IsPlaying);
            bw.Write(StartMediaTimeStrict);
            bw.Write(StartClockTimeStrict);
            bw.Write(IsPlayingStrict);
        }
        // The writer is disposed first, so everything it buffered is in the stream before ToArray
        // copies it.
        return ms.ToArray();
    }
}

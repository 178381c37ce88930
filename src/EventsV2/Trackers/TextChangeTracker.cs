/*
 * Records text box contents as events with a reference, the full text and a step. Unlike the
 * struct events in the other trackers, this event is a sealed class. The snapshot is a 4-byte
 * payload length, then the event count, then each event's step, box index and text. ApplySnapshot
 * reads that payload back starting at the count.
 */
#nullable enable

using System.IO;
using System.Text;
using MahoTrans.Runtime;

namespace MahoLator.Game.EventsV2.Trackers;

public sealed class TextChangeEvent : ITrackerEvent<TextChangeEvent>
{
    public ulong Step { get; }
    public readonly Reference TextBox;
    public readonly string Text;
    /// <summary>
    /// A text change never switches the tracker to the active state.
    /// </summary>
    public bool ChangesStateToActive => false;

    public TextChangeEvent(Reference textBox, string text, ulong step)
    {
        Step = step;
        TextBox = textBox;
        Text = text;
    }

    public TextChangeEvent AssignTick(ulong step) => new(TextBox, Text, step);

    public override string ToString() => $"Box: {TextBox}, text: {Text}";
}

public sealed class TextChangeTracker : Tracker<TextChangeEvent>
{
    public override string Name => "Text input";

    public void Schedule(in TextChangeEvent ev)
    {
        ScheduleAfterInternal(in ev);
    }

    public override void TakeSnapshot(Stream stream)
    {
        using var data = new MemoryStream();
        using (var w = new BinaryWriter(data, Encoding.UTF8, true))
        {
            w.Write(Events.Count);
            foreach (var ev in Events)
            {
                w.Write(ev.Step);
                w.Write(ev.TextBox.Index);
                // BinaryWriter writes a string as a 7-bit encoded byte length followed by the
                // UTF-8 bytes, and ReadString reverses this. Null text throws
                // ArgumentNullException.
                w.Write(ev.Text);
            }
        }

        // Payload length prefix; the data passed to ApplySnapshot starts after it.
        stream.Write(System.BitConverter.GetBytes((int)data.Length));
        data.WriteTo(stream);
    }

    public override void ApplySnapshot(byte[] data)
    {
        using var read = new MemoryStream(data);
        var r = new BinaryReader(read, Encoding.UTF8, true);

        // If the input is too short to hold a count, this throws before the existing events are
        // cleared.
        var count = r.ReadInt32();
        Events.Clear();

        for (int i = 0; i < count; i++)
        {
            var tick = r.ReadUInt64();
            var boxId = r.ReadInt32();
            var text = r.ReadString();
            // The stored integer index is turned back into a Reference for the rebuilt event.
            Events.Add(new TextChangeEvent(boxId, text, tick));
        }

        NotifyChange();
    }
}

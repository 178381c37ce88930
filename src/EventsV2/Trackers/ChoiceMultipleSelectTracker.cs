/*
 * Records multi-choice selection changes as events holding a choice reference, one flag per item
 * and a step. The tracker schedules them through the base class and can save all events to a
 * stream and rebuild them from bytes. The snapshot is a 4-byte payload length followed by the
 * payload: the event count, then for each event its step, choice index, flag count and one byte
 * per flag. For example, one event at step 5 for choice 3 with flags [true, false] gives a payload
 * of 4+8+4+4+2 = 22 bytes, preceded by the prefix 22.
 */
#nullable enable

using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using MahoTrans.Runtime;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.EventsV2.Trackers;

public readonly struct ChoiceMultipleSelectEvent : ITrackerEvent<ChoiceMultipleSelectEvent>
{
    private readonly ulong _step;
    public ulong Step => _step;

    public readonly ImmutableArray<bool> Selection;
    public readonly Reference Choice;

    public ChoiceMultipleSelectEvent(Reference choice, ImmutableArray<bool> selection, ulong step)
    {
        _step = step;
        Choice = choice;
        Selection = selection;
    }

    /// <summary>
    /// The span overload copies the flags into a new immutable array, so later changes to the
    /// caller's buffer do not affect the event.
    /// </summary>
    public ChoiceMultipleSelectEvent(Reference choice, ReadOnlySpan<bool> selection, ulong step)
    {
        _step = step;
        Choice = choice;
        Selection = selection.ToImmutableArray();
    }

    /// <summary>
    /// A selection change never switches the tracker to the active state.
    /// </summary>
    public bool ChangesStateToActive => false;

    public ChoiceMultipleSelectEvent AssignTick(ulong step) => new(Choice, Selection, step);

    public override string ToString()
    {
        // Each flag becomes one glyph, a check for true and a cross for false, so two flags [true,
        // false] render as two characters.
        var sel = new string(Selection.Select(x => (x ? FontAwesome.Solid.Check : FontAwesome.Solid.Times).Icon).ToArray());
        return $"Choice : {Choice}, selection: {sel}";
    }
}

public sealed class ChoiceMultipleSelectTracker : Tracker<ChoiceMultipleSelectEvent>
{
    public override string Name => "Choice select (multi)";

    public void Schedule(in ChoiceMultipleSelectEvent ev)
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
                // Only the reference's index is stored. ApplySnapshot rebuilds the reference from
                // this integer.
                w.Write(ev.Choice.Index);
                w.Write(ev.Selection.Length);
                foreach (var flag in ev.Selection)
                    w.Write(flag);
            }
        }

        // The payload is built in a separate memory stream first so that its byte length can be
        // written ahead of it.
        stream.Write(BitConverter.GetBytes((int)data.Length));
        data.WriteTo(stream);
    }

    public override void ApplySnapshot(byte[] data)
    {
        using var read = new MemoryStream(data);
        var r = new BinaryReader(read, Encoding.UTF8, true);

        // The count is read before the list is cleared, so input too short to hold a count throws
        // and leaves the existing events untouched. The reader starts at the count, which means
        // the data passed in must not include the length prefix.
        var count = r.ReadInt32();
        Events.Clear();

        for (var i = 0; i < count; i++)
        {
            var tick = r.ReadUInt64();
            var chId = r.ReadInt32();
            var flagCount = r.ReadInt32();
            // BinaryWriter stores each bool as one byte, so the bytes are reinterpreted in place
            // as flags. Truncated input yields fewer flags than flagCount.
            var arr = MemoryMarshal.Cast<byte, bool>(r.ReadBytes(flagCount).AsSpan()).ToArray();
            Events.Add(new ChoiceMultipleSelectEvent(chId, ImmutableArray.Create(arr), tick));
        }

        // Listeners get a single notification after the whole list has been rebuilt, not one per
        // added event.
        NotifyChange();
    }
}

/*
 * Pause, Resume and Destroy events for the MIDlet, scheduled with the same cancel-or-insert rule
 * as key events. A pending Destroy absorbs any later request.
 */
#nullable enable

using System;

namespace MahoLator.Game.EventsV2.Trackers;

public enum MIDletStateChange : byte
{
    /// <summary>
    /// The values start at 1 and fit in a byte. ToString shows any other value as "Unknown".
    /// </summary>
    Pause = 1,
    Resume = 2,
    Destroy = 3
}

public readonly struct MIDletStateEvent : ITrackerEvent<MIDletStateEvent>
{
    private readonly ulong _step;

    public readonly MIDletStateChange StateChange;

    public ulong Step => _step;

    /// <summary>
    /// Only Pause reports a change to the active state; Resume and Destroy do not.
    /// </summary>
    public bool ChangesStateToActive => StateChange == MIDletStateChange.Pause;

    public MIDletStateEvent(MIDletStateChange stateChange, ulong step)
    {
        _step = step;
        StateChange = stateChange;
    }

    public MIDletStateEvent AssignTick(ulong step) => new(StateChange, step);

    public override string ToString() => StateChange switch
    {
        MIDletStateChange.Pause => "Pause",
        MIDletStateChange.Resume => "Resume",
        MIDletStateChange.Destroy => "Destroy",
        _ => "Unknown"
    };
}

public class MIDletStateTracker : UnmanagedTracker<MIDletStateEvent>
{
    public override string Name => "MIDlet state";

    /// <summary>
    /// For example, with Pause pending at step 20, a Resume scheduled for step 25 removes the Pause
    /// and drops the Resume. A second Pause in that case throws.
    /// </summary>
    public void Schedule(in MIDletStateEvent ev)
    {
        if (PointerAtEnd)
        {
            Events.Add(ev);
            NotifyAdd(Events.Count - 1);
            return;
        }

        var next = Events[NextEvent];

        if (next.Step > ev.Step)
        {
            Events.Insert(NextEvent, ev);
            NotifyAdd(NextEvent);
            return;
        }

        // A pending Destroy at or before the new step makes the call a silent no-op, so nothing
        // can cancel or follow it.
        if (next.StateChange == MIDletStateChange.Destroy)
            return;

        if (ev.StateChange == next.StateChange)
            throw new InvalidOperationException($"Attempt to schedule double {ev.StateChange} event.");

        Events.RemoveAt(NextEvent);
        NotifyRemove(NextEvent);
    }
}

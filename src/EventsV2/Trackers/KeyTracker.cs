/*
 * Key press and release events for one key code. Scheduling a new event either places it before
 * the next pending one or cancels that pending event when the two states are opposite.
 */
#nullable enable

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace MahoLator.Game.EventsV2.Trackers;

[DebuggerDisplay("{ToString()}")]
public readonly struct KeyEvent : ITrackerEvent<KeyEvent>
{
    private readonly ulong _step;

    public readonly bool State;

    public ulong Step => _step;

    public bool ChangesStateToActive => State;

    public KeyEvent(bool pressed, ulong step)
    {
        _step = step;
        State = pressed;
    }

    public KeyEvent AssignTick(ulong step) => new(State, step);

    public override string ToString()
    {
        return State ? "Pressed" : "Released";
    }
}

public class KeyTracker : UnmanagedTracker<KeyEvent>
{
    public readonly int KeyCode;
    /// <summary>
    /// IsInActiveState depends only on this value being above zero. It is not updated anywhere in
    /// this class.
    /// </summary>
    public int KeyPressLevel;
    public long LastRepeatTime;

    public override string Name => $"Key {KeyCode}";
    public override bool IsInActiveState => KeyPressLevel > 0;

    public KeyTracker(int keyCode)
    {
        KeyCode = keyCode;
    }

    /// <summary>
    /// For example, if a release is pending at step 10 and a press arrives for step 12, the pending
    /// release is removed and the press is not stored, so the key remains held. A second press in
    /// the same case throws.
    /// </summary>
    public void Schedule(in KeyEvent ev)
    {
        if (PointerAtEnd)
        {
            Events.Add(ev);
            NotifyAdd(Events.Count - 1);
            return;
        }

        var next = Events[NextEvent];

        // A strictly later pending event means the new one comes first, so it is inserted at the
        // pointer. Equal steps fall through to the cancel check.
        if (next.Step > ev.Step)
        {
            Events.Insert(NextEvent, ev);
            NotifyAdd(NextEvent);
            return;
        }

        if (ev.State == next.State)
            throw new InvalidOperationException($"Attempt to schedule double {ev.State} event.");

        Events.RemoveAt(NextEvent);
        NotifyRemove(NextEvent);
    }
}

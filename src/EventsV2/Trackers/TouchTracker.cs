/*
 * Touch events with coordinates and a Pressed, Moved or Released state; the byte values are
 * ordered so that a gesture never decreases. The tracker inserts at indexes chosen by the caller
 * and can remove one event or a whole gesture chain.
 */
#nullable enable

using System;

namespace MahoLator.Game.EventsV2.Trackers;

public enum TouchState : byte
{
    Pressed = 1,
    Moved = 2,
    Released = 3
}

public readonly struct TouchEvent : ITrackerEvent<TouchEvent>
{
    private readonly ulong _step;

    public readonly int X;
    public readonly int Y;
    public readonly TouchState State;

    public ulong Step => _step;

    public TouchEvent(int x, int y, TouchState state, ulong step)
    {
        _step = step;
        X = x;
        Y = y;
        State = state;
    }

    public TouchEvent AssignTick(ulong step) => new(X, Y, State, step);

    /// <summary>
    /// Pressed and Moved count as active; only Released does not.
    /// </summary>
    public bool ChangesStateToActive => State != TouchState.Released;

    public override string ToString() => $"{State switch
    {
        TouchState.Pressed => "Pressed",
        TouchState.Moved => "Moved",
        TouchState.Released => "Released",
        _ => "Unknown"
    }} at ({X}, {Y})";
}

public class TouchTracker : UnmanagedTracker<TouchEvent>
{
    public override string Name => "Touch";

    /// <summary>
    /// The index must lie between 0 and Events.Count inclusive, or List.Insert throws. An index
    /// equal to Count appends.
    /// </summary>
    public void Schedule(in TouchEvent ev, int at)
    {
        if (at == Events.Count)
        {
            Events.Add(ev);
            NotifyAdd(Events.Count - 1);
        }
        else
        {
            Events.Insert(at, ev);
            NotifyAdd(at);
        }
    }

    public void DropAt(int index)
    {
        Events.RemoveAt(index);
        NotifyRemove(index);
    }

    public void DropChainFrom(int fromEvent)
    {
        // Pressed is the lowest defined state, so the first event at fromEvent is always removed
        // if one exists.
        TouchState prev = TouchState.Pressed;

        while (fromEvent != Events.Count)
        {
            var next = Events[fromEvent];

            // The chain ends when the state goes down. For example, removing from index 0 of
            // [Pressed, Moved, Moved, Released, Pressed] takes the first four events and stops at
            // the new Pressed, because Pressed is lower than Released.
            if (next.State < prev)
                break;

            prev = next.State;
            Events.RemoveAt(fromEvent);
            NotifyRemove(fromEvent);
        }
    }
}

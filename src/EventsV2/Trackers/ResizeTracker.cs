/*
 * Display resize event holding width, height and step. The tracker forwards scheduling to the base
 * class's replace routine.
 */
#nullable enable


namespace MahoLator.Game.EventsV2.Trackers;

public readonly struct ResizeEvent : ITrackerEvent<ResizeEvent>
{
    private readonly ulong _step;

    public readonly int Width;
    public readonly int Height;

    public ulong Step => _step;

    public ResizeEvent(int width, int height, ulong step)
    {
        _step = step;
        Width = width;
        Height = height;
    }

    /// <summary>
    /// Resizing never switches the tracker to the active state.
    /// </summary>
    public bool ChangesStateToActive => false;

    public ResizeEvent AssignTick(ulong step) => new(Width, Height, step);

    public override string ToString() => $"Width: {Width}, Height: {Height}";
}

public class ResizeTracker : UnmanagedTracker<ResizeEvent>
{
    public override string Name => "Display size";

    /// <summary>
    /// This routine differs from the cancel logic of the key and MIDlet state trackers, and from
    /// the append routine of the choice and text trackers.
    /// </summary>
    public void Schedule(in ResizeEvent ev)
    {
        ScheduleReplaceInternal(in ev);
    }
}

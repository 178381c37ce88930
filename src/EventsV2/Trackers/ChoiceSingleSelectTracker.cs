/*
 * Event for picking a single item of a choice, stored as choice reference, item index and step.
 * The tracker only adds a display name and relies on QueueUnmanagedTracker for all scheduling and
 * storage.
 */
#nullable enable

using MahoTrans.Runtime;

namespace MahoLator.Game.EventsV2.Trackers;

public readonly struct ChoiceSingleSelectEvent : ITrackerEvent<ChoiceSingleSelectEvent>
{
    private readonly ulong _step;

    public readonly Reference Choice;
    public readonly int ItemIndex;

    public ulong Step => _step;

    public ChoiceSingleSelectEvent(Reference choice, int itemIndex, ulong step)
    {
        _step = step;
        Choice = choice;
        ItemIndex = itemIndex;
    }

    /// <summary>
    /// A single selection never switches the tracker to the active state.
    /// </summary>
    public bool ChangesStateToActive => false;

    public ChoiceSingleSelectEvent AssignTick(ulong step) => new(Choice, ItemIndex, step);

    public override string ToString() => $"Choice: {Choice}, selection: {ItemIndex}";
}

public class ChoiceSingleSelectTracker : QueueUnmanagedTracker<ChoiceSingleSelectEvent>
{
    public override string Name => "Choice select (single)";
}

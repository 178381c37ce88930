#nullable enable

using MahoTrans.Runtime;

namespace MahoLator.Game.EventsV2.Trackers;

/// <summary>
/// Menu command activation on a displayable.
/// </summary>
public readonly struct LcduiCommandEvent : ITrackerEvent<LcduiCommandEvent>
{
    private readonly ulong _step;

    public readonly Reference Displayable;
    public readonly Reference Command;

    public ulong Step => _step;

    public LcduiCommandEvent(Reference displayable, Reference command, ulong step)
    {
        _step = step;
        Displayable = displayable;
        Command = command;
    }

    public bool ChangesStateToActive => false;

    public LcduiCommandEvent AssignTick(ulong step) => new(Displayable, Command, step);

    public override string ToString() => $"Displayable: {Displayable}, command: {Command}";
}

/// <summary>
/// Queue-based, so every command is kept in step order.
/// </summary>
public class LcduiCommandTracker : QueueUnmanagedTracker<LcduiCommandEvent>
{
    public override string Name => "Commands";
}

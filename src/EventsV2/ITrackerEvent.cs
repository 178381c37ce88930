namespace MahoLator.Game.EventsV2;

/// <summary>
/// Event of a tracker.
/// </summary>
public interface ITrackerEvent<out T> where T : ITrackerEvent<T>
{
    /// <summary>
    /// Tick in which event has to be fired.
    /// </summary>
    ulong Step { get; }

    /// <summary>
    /// Marks whether event changes the active state to active.
    /// </summary>
    bool ChangesStateToActive { get; }

    /// <summary>
    /// Assigns tick to event.
    /// </summary>
    /// <param name="step">New tick</param>
    /// <returns>A copy of original event with new tick assigned</returns>
    T AssignTick(ulong step);
}

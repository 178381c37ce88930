/*
 * Schedules events by step after the pointer, equal steps keeping arrival order.
 */
namespace MahoLator.Game.EventsV2.Trackers;

public abstract class QueueUnmanagedTracker<T> : UnmanagedTracker<T> where T : unmanaged, ITrackerEvent<T>
{
    public void Schedule(in T ev)
    {
        ScheduleAfterInternal(in ev);
    }
}

namespace MahoLator.Game.EventsV2.Trackers;

public abstract class Tracker<T> : ITracker<T> where T : ITrackerEvent<T>
{
    public abstract string Name { get; }

    public List<T> Events = [];

    IReadOnlyList<T> ITracker<T>.Events => Events;
    int IReadOnlyTracker.EventsCount => Events.Count;

    public int NextEvent { get; set; }

    /// <summary>
    /// Also true for an empty list, since the pointer then equals 0.
    /// </summary>
    public bool PointerAtEnd => NextEvent == Events.Count;

    public virtual bool IsInActiveState => false;

    public abstract void TakeSnapshot(Stream stream);
    public abstract void ApplySnapshot(byte[] data);

    #region Notifications

    /// <summary>
    /// Triggers when a new event is inserted.
    /// </summary>
    /// <remarks>Argument is the index of inserted item.</remarks>
    public event Action<int>? OnInsertedAt;

    /// <summary>
    /// Triggers when an event is removed.
    /// </summary>
    /// <remarks>Argument is the index of removed item.</remarks>
    public event Action<int>? OnRemovedAt;

    /// <summary>
    /// Triggers when an event is changed.
    /// </summary>
    /// <remarks>
    /// <para>Argument is the index at which item was changed.</para>
    /// <para>There's <see cref="OnComplexChange"/> event for not raw changed case.</para>
    /// </remarks>
    public event Action<int>? OnUpdateAt;

    /// <summary>
    /// Triggers when a complex change is applied to that class.
    /// </summary>
    public event Action? OnComplexChange;

    protected void NotifyAdd(int x)
    {
        OnInsertedAt?.Invoke(x);
    }

    protected void NotifyRemove(int x)
    {
        OnRemovedAt?.Invoke(x);
    }

    protected void NotifyUpdate(int x)
    {
        OnUpdateAt?.Invoke(x);
    }

    public void NotifyChange()
    {
        OnComplexChange?.Invoke();
    }

    #endregion Notifications

    /// <summary>
    /// Returns current event.
    /// </summary>
    public T GetNext()
    {
        // Throws when PointerAtEnd; callers check it first.
        return Events[NextEvent];
    }

    /// <summary>
    /// Adds event in a chronological order after a <see cref="NextEvent"/>.
    /// </summary>
    /// <remark>
    /// Used only when scheduling events form a stream of calls.
    /// </remark>
    protected void ScheduleAfterInternal(in T ev)
    {
        // Only the not-yet-dispatched part is searched; past events are never reordered.
        if (!PointerAtEnd)
        {
            var target = ev.Step;
            for (int i = NextEvent, l = Events.Count; i < l; i++)
            {
                if (Events[i].Step <= target)
                    continue;

                Events.Insert(i, ev);
                OnInsertedAt?.Invoke(i);
                return;
            }
        }
        Events.Add(ev);
        OnInsertedAt?.Invoke(Events.Count - 1);
    }

    /// <summary>
    /// Schedules event and remove and/or replace existing ones.
    /// </summary>
    /// <param name="ev"></param>
    protected void ScheduleReplaceInternal(in T ev)
    {
        if (!PointerAtEnd)
        {
            var target = ev.Step;
            // Pending events at or before the new step are removed, so the new event replaces them
            // rather than sitting beside them.
            for (int i = NextEvent; i != Events.Count;)
            {
                if (Events[i].Step <= target)
                {
                    // Replaces old value
                    Events.RemoveAt(i);
                    OnRemovedAt?.Invoke(i);
                    continue;
                }
                Events.Insert(i, ev);
                OnInsertedAt?.Invoke(i);
                return;
            }
        }
        Events.Add(ev);
        OnInsertedAt?.Invoke(Events.Count - 1);
    }

    /// <summary>
    /// Inserts a new event keeping timeline correct.
    /// </summary>
    /// <remarks>
    /// Use in editing context.
    /// </remarks>
    public void AddEvent(in T ev)
    {
        // Searches the whole list, including dispatched events, without adjusting NextEvent, so
        // inserting before the pointer shifts which event is next.
        for (var i = 0; i < Events.Count; i++)
        {
            if (Events[i].Step <= ev.Step)
                continue;
            Events.Insert(i, ev);
            OnInsertedAt?.Invoke(i);
            return;
        }
        Events.Add(ev);
        OnInsertedAt?.Invoke(Events.Count - 1);
    }

    /// <summary>
    /// Removes event the pointer is pointed to.
    /// </summary>
    public void DropNextEvent()
    {
        Events.RemoveAt(NextEvent);
        OnRemovedAt?.Invoke(NextEvent);
    }

    public void CatchUpTo(ulong step)
    {
        NextEvent = 0;
        while (!PointerAtEnd)
        {
            // Stops at the first event at or after the step; events at exactly that step are still
            // pending.
            if (GetNext().Step >= step)
                break;
            NextEvent++;
        }
    }

    /// <summary>
    /// Drops all recorded events and resets pointer to 0.
    /// </summary>
    public void ClearAllEvents()
    {
        // Editing a timeline that is still live is refused.
        if (IsInActiveState)
            throw new InvalidOperationException();
        Events.Clear();
        NextEvent = 0;
        OnComplexChange?.Invoke();
    }

    /// <summary>
    /// Drops all events after current pointer.
    /// </summary>
    public void ClearAllFutureEvents()
    {
        if (IsInActiveState)
            throw new InvalidOperationException();
        // The pointer stays valid because only events from it onward are removed.
        if (NextEvent < Events.Count)
            Events.RemoveRange(NextEvent, Events.Count - NextEvent);
        OnComplexChange?.Invoke();
    }
}

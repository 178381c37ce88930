#nullable enable

using System;
using System.IO;
using osu.Framework.Bindables;

namespace MahoLator.Game.EventsV2;

/// <summary>
/// Read-only view of a tracker. NextEvent is the index of the first event not yet applied.
/// </summary>
public interface IReadOnlyTracker
{
    string Name { get; }

    int EventsCount { get; }
    int NextEvent { get; }
    /// <summary>
    /// True when every event has already been applied.
    /// </summary>
    bool PointerAtEnd { get; }
    bool IsInActiveState { get; }

    void TakeSnapshot(Stream stream);

    /// <summary>
    /// These events carry the index in the event list that was affected.
    /// </summary>
    event Action<int>? OnInsertedAt;
    event Action<int>? OnRemovedAt;
    event Action<int>? OnUpdateAt;
    /// <summary>
    /// Raised after a bulk change such as applying a snapshot, where per-index notices are not
    /// sent.
    /// </summary>
    event Action? OnComplexChange;
}

public interface ITracker : IReadOnlyTracker
{
    /// <summary>
    /// Applies all future events that have <see cref="ITrackerEvent{T}.Step"/>less than or equal to specified,
    /// sliding <see cref="IReadOnlyTracker.NextEvent"/> pointer towards the end of the list.
    /// </summary>
    void CatchUpTo(ulong step);

    void ApplySnapshot(byte[] data);
    void ClearAllEvents();

    /// <summary>
    /// Deletes all future events from <see cref="IReadOnlyTracker.NextEvent"/> pointer till the end of the list.
    /// </summary>
    void ClearAllFutureEvents();
}

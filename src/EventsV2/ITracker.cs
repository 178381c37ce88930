#nullable enable

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using osu.Framework.Bindables;

namespace MahoLator.Game.EventsV2;

/// <summary>
/// Tracks emulator events and handles the synchronization with the engine.
/// </summary>
public interface ITracker<T> : ITracker where T : ITrackerEvent<T>
{
    /// <summary>
    /// Ordered by step.
    /// </summary>
    IReadOnlyList<T> Events { get; }
}

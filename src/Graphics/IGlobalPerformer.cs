#nullable enable

using System;
using osu.Framework.Allocation;
using osu.Framework.Screens;

namespace MahoLator.Game.Graphics;

/// <summary>
/// Defines MLRoot functions that are API-specific.
/// </summary>
[Cached]
public interface IGlobalPerformer
{
    /// <summary>
    /// Runs the action on the update thread.
    /// </summary>
    void RunOnUpdate(Action a);

    void RunFromMenu(Action<ScreenStack> a);
}

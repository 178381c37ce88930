/*
 * Groups option enums for the emulator UI: clock mode, command placement and look, and how
 * timelines start and load.
 */
using System.ComponentModel;
using osu.Framework.Bindables;
using osu.Framework.Extensions;
using osu.Framework.Graphics;

namespace MahoLator.Game.Models;

/// <summary>
/// Int-backed and carrying no Description labels, unlike the other enums here.
/// </summary>
public enum ClockToolkit : int
{
    RealTime,
    Strict,
    Weak,
}

public enum CommandsPlacement
{
    [Description("Classic (menu on left side)")]
    Classic,

    [Description("Belle style (menu on right side)")]
    BelleStyle,
}

public enum CommandLook
{
    [Description("Icon only (belle style)")]
    Icon,

    [Description("Text only (classic)")]
    Text,
}

public enum TimelineSource
{
    [Description("Start with empty timeline")]
    StartWithEmpty,

    [Description("Load from file")]
    FromFile,
}

/// <summary>
/// NoTimeline keeps the current timeline rather than loading the one stored in the snapshot.
/// </summary>
public enum TimelineLoadBehaviour
{
    [Description("Keep current timeline")]
    NoTimeline,

    [Description("Load timeline from snapshot")]
    WithTimeline,
}

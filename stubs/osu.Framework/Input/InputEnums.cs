// Stand-in for osu!framework's device button enums (MIDI keys, joystick and tablet buttons) and actions.
namespace osu.Framework.Input;

/// <summary>
/// Only a few members of each device enum are listed here.
/// </summary>
public enum MidiKey
{
    A0 = 21,
}

public enum JoystickButton
{
    Button1,
    Button2,
    Button3,
}

public enum TabletPenButton
{
    Primary,
}

public enum TabletAuxiliaryButton
{
    Button1,
}

public enum PlatformAction
{
    Cut,
    Copy,
    Paste,
    SelectAll,
    MoveBackwardChar,
    MoveForwardChar,
    DeleteBackwardChar,
    DeleteForwardChar,
    MoveBackwardLine,
    MoveForwardLine,
    Undo,
    Redo,
}

public enum FrameworkAction
{
    ToggleLogOverlay,
    ToggleDrawVisualiser,
    ToggleGlobalStatistics,
    ToggleAtlasVisualiser,
    ToggleAudioMixerVisualiser,
    CycleFrameStatistics,
    CycleFrameSync,
    CycleExecutionMode,
    ToggleFullscreen,
}

/*
 * Global setting keys without explicit numbers, so values follow declaration order from zero and
 * reordering shifts every later key.
 */
namespace MahoLator.Game;

public enum MLGlobalSetting
{
    BackgroundName,
    BackgroundDim,

    CommandsPlacement,
    CommandLook,
    MIDletScreenTransparency,
    MIDletDefaultWidth,
    MIDletDefaultHeight,

    GamepadKind,
    ForwardLogsToFile,
    ForwardLogsToConsole,
    ForwardLogsToClrDebugger,

    Sf2Name,
    UiScale,
    AutosizeMIDlet,
    MIDletScale,

    CheckUpdates
}

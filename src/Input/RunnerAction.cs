using System.ComponentModel;
using osu.Framework.Input.Bindings;
using osu.Framework.Localisation;

namespace MahoLator.Game.Input;

/// <summary>
/// Values are grouped in numbered blocks: MIDlet and JVM control from 1, panel toggles from 101,
/// display actions from 201 and debugger stepping from 301. The Description text is the menu label
/// shown to the user. Values are set explicitly so members can be added inside a block without
/// shifting the other blocks.
/// </summary>
public enum RunnerAction
{
    /// <summary>
    /// Hide all panels and this menu
    /// </summary>
    [Description("Hide all panels and this menu")]
    ToggleUi = 1,

    /// <summary>
    /// Manage emulator UI
    /// </summary>
    [Description("Manage emulator UI")]
    OpenUiConfig,

    /// <summary>
    /// Manage MIDlet display
    /// </summary>
    [Description("Manage MIDlet display")]
    OpenDisplayConfig,

    /// <summary>
    /// Save MIDlet state
    /// </summary>
    [Description("Save MIDlet state")]
    SaveState,

    /// <summary>
    /// Load MIDlet state
    /// </summary>
    [Description("Load MIDlet state")]
    LoadState,

    /// <summary>
    /// Take screenshot
    /// </summary>    
    [Description("Take screenshot")]
    TakeScreenshot,

    /// <summary>
    /// Send pause signal to MIDlet
    /// </summary>
    [Description("Send pause signal to MIDlet")]
    PauseMIDlet,

    /// <summary>
    /// Send resume signal to MIDlet
    /// </summary>
    [Description("Send resume signal to MIDlet")]
    ResumeMIDlet,

    /// <summary>
    /// Send exit signal to MIDlet
    /// </summary>
    [Description("Send exit signal to MIDlet")]
    ExitMIDlet,

    /// <summary>
    /// Pause JVM execution
    /// </summary>
    [Description("Pause JVM execution")]
    PauseJvm,

    /// <summary>
    /// Continue
    /// </summary>
    [Description("Continue")]
    ResumeJvm,

    /// <summary>
    /// Kill JVM and quit
    /// </summary>
    [Description("Kill JVM and quit")]
    KillJvm,

    /// <summary>
    /// Reset MIDlet
    /// </summary>
    [Description("Reset MIDlet")]
    Reset = 13,

    /// <summary>
    /// Debugger
    /// </summary>
    [Description("Debugger")]
    ToggleDebugger = 101,

    /// <summary>
    /// Standard output
    /// </summary>
    [Description("Standard output")]
    ToggleStdout,

    /// <summary>
    /// Log
    /// </summary>
    [Description("Log")]
    ToggleLog,

    /// <summary>
    /// Clock
    /// </summary>
    [Description("Clock")]
    ToggleClock,

    /// <summary>
    /// Numeric keypad
    /// </summary>
    [Description("Numeric keypad")]
    ToggleKeypad,

    /// <summary>
    /// Event router
    /// </summary>
    [Description("Event router")]
    ToggleEventRouter,

    /// <summary>
    /// Statistics
    /// </summary>
    [Description("Statistics")]
    ToggleStats,

    /// <summary>
    /// Timeline
    /// </summary>
    [Description("Timeline")]
    ToggleTimeline,

    /// <summary>
    /// RTA info
    /// </summary>
    [Description("RTA info")]
    ToggleRtaInfo,

    /// <summary>
    /// Rotate display
    /// </summary>
    [Description("Rotate display")]
    RotateDisplay = 201,

    /// <summary>
    /// Toggle touch input
    /// </summary>
    [Description("Toggle touch input")]
    ToggleTouchInputBlock,


    /// <summary>
    /// Continue with condition
    /// </summary>
    [Description("Continue with condition")]
    ContinueUntil = 301,

    /// <summary>
    /// Step
    /// </summary>
    [Description("Step")]
    Step,

    /// <summary>
    /// Step over
    /// </summary>
    [Description("Step over")]
    StepOver,

    /// <summary>
    /// Step out
    /// </summary>
    [Description("Step out")]
    StepOut,

    /// <summary>
    /// Break with CLR debugger
    /// </summary>
    [Description("Break with CLR debugger")]
    ClrBreak,
}

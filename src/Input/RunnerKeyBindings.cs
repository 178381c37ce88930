/*
 * Gives each RunnerAction its default key combination. Unique mode lets different actions be held
 * at once. Exact matching fires a binding only when the pressed keys match it with no extra
 * modifiers.
 */
using System.Collections.Generic;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input;

public class RunnerKeyBindings : MLKeyBindings<RunnerAction>
{
    public RunnerKeyBindings()
        : base(SimultaneousBindingMode.Unique, KeyCombinationMatchingMode.Exact)
    {
    }

    /// <summary>
    /// ResetToDefault copies this array with ToList, so later Add or Remove calls change only that
    /// list and never the array.
    /// </summary>
    public override IEnumerable<IKeyBinding> DefaultKeyBindings => Default;

    /// <summary>
    /// Under exact matching, Ctrl+Escape triggers ExitMIDlet but not ToggleUi. Ctrl+H appears for
    /// both PauseMIDlet and ResumeMIDlet, and Ctrl+R for both Reset and RotateDisplay, so one press
    /// matches two bindings.
    /// </summary>
    public static IKeyBinding[] Default =
    [
        new KeyBinding(InputKey.Escape, RunnerAction.ToggleUi),
        new KeyBinding(InputKey.U.WithCtrl(), RunnerAction.OpenUiConfig),
        new KeyBinding(InputKey.Y.WithCtrl(), RunnerAction.OpenDisplayConfig),
        new KeyBinding(InputKey.F7, RunnerAction.SaveState),
        new KeyBinding(InputKey.F8, RunnerAction.LoadState),
        new KeyBinding(InputKey.S.WithCtrl(), RunnerAction.TakeScreenshot),
        new KeyBinding(InputKey.H.WithCtrl(), RunnerAction.PauseMIDlet),
        new KeyBinding(InputKey.H.WithCtrl(), RunnerAction.ResumeMIDlet),
        new KeyBinding(InputKey.Escape.WithCtrl(), RunnerAction.ExitMIDlet),
        new KeyBinding(InputKey.F9, RunnerAction.PauseJvm),
        new KeyBinding(InputKey.F5, RunnerAction.ResumeJvm),
        new KeyBinding(InputKey.F9.WithShift(), RunnerAction.KillJvm),
        new KeyBinding(InputKey.R.WithCtrl(), RunnerAction.Reset),
        new KeyBinding(InputKey.D.WithCtrl(), RunnerAction.ToggleDebugger),
        new KeyBinding(InputKey.P.WithCtrl(), RunnerAction.ToggleStdout),
        new KeyBinding(InputKey.L.WithCtrl(), RunnerAction.ToggleLog),
        new KeyBinding(InputKey.I.WithCtrl(), RunnerAction.ToggleClock),
        new KeyBinding(InputKey.K.WithCtrl(), RunnerAction.ToggleKeypad),
        new KeyBinding(InputKey.F.WithCtrl(), RunnerAction.ToggleStats),
        new KeyBinding(InputKey.T.WithCtrl(), RunnerAction.ToggleTimeline),
        new KeyBinding(InputKey.R.WithCtrl(), RunnerAction.RotateDisplay),
        new KeyBinding(InputKey.B.WithCtrl(), RunnerAction.ToggleTouchInputBlock),
        new KeyBinding(InputKey.F6, RunnerAction.ContinueUntil),
        new KeyBinding(InputKey.F11, RunnerAction.Step),
        new KeyBinding(InputKey.F10, RunnerAction.StepOver),
        new KeyBinding(InputKey.F12, RunnerAction.StepOut),
    ];
}

/*
 * Replaces the framework's default debug and window shortcuts with a fixed set, each of which
 * needs Control or Alt held. The container takes input ahead of other bindings.
 */
using osu.Framework.Input.Bindings;
using osu.Framework.Input;
using System.Collections.Generic;

namespace MahoLator.Game.Input;

internal partial class FrameworkCustomActions : KeyBindingContainer<FrameworkAction>
{
    /// <summary>
    /// A new array is built on each read.
    /// </summary>
    public override IEnumerable<IKeyBinding> DefaultKeyBindings => new[]
    {
        new KeyBinding(new[] { InputKey.Control, InputKey.F1 }, FrameworkAction.ToggleDrawVisualiser),
        new KeyBinding(new[] { InputKey.Control, InputKey.F2 }, FrameworkAction.ToggleGlobalStatistics),
        new KeyBinding(new[] { InputKey.Control, InputKey.F3 }, FrameworkAction.ToggleAtlasVisualiser),
        new KeyBinding(new[] { InputKey.Control, InputKey.F7 }, FrameworkAction.CycleFrameSync),
        new KeyBinding(new[] { InputKey.Control, InputKey.Alt, InputKey.F7 }, FrameworkAction.CycleExecutionMode),
        new KeyBinding(new[] { InputKey.Control, InputKey.F11 }, FrameworkAction.CycleFrameStatistics),
        new KeyBinding(new[] { InputKey.Control, InputKey.F10 }, FrameworkAction.ToggleLogOverlay),
        new KeyBinding(new[] { InputKey.Alt, InputKey.Enter }, FrameworkAction.ToggleFullscreen),
        new KeyBinding(new[] { InputKey.Control, InputKey.F9 }, FrameworkAction.ToggleAudioMixerVisualiser),
    };

    /// <summary>
    /// Exact matching stops Ctrl+Alt+F7 from also firing Ctrl+F7, and None lets only one of these
    /// actions be active at a time.
    /// </summary>
    public FrameworkCustomActions() : base(SimultaneousBindingMode.None, KeyCombinationMatchingMode.Exact)
    {
    }

    /// <summary>
    /// Being prioritised lets these shortcuts receive input before non-prioritised containers.
    /// </summary>
    protected override bool Prioritised => true;
}

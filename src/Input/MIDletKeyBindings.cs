using osu.Framework.Allocation;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input;

/// <summary>
/// Turns host input into MIDlet keys through the bindings of the run's keyboard layout.
/// </summary>
public class MIDletKeyBindings : KeyBindingContainer<MIDletActionV2>
{
    [Resolved]
    private MIDletKeyboardLayout layout { get; set; } = null!;

    /// <summary>
    /// Unique lets different MIDlet keys be held together, as on a phone keypad.
    /// </summary>
    public MIDletKeyBindings()
        : base(SimultaneousBindingMode.Unique, KeyCombinationMatchingMode.Exact)
    {
    }

    public override IEnumerable<IKeyBinding> DefaultKeyBindings => layout.Bindings;
}

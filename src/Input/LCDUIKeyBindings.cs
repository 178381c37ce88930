using osu.Framework.Input;
using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input;

/// <summary>
/// Keys that drive LCDUI screens (lists, forms and their commands).
/// </summary>
public class LCDUIKeyBindings : MLKeyBindings<LCDUIAction>
{
    public LCDUIKeyBindings()
        : base(SimultaneousBindingMode.Unique, KeyCombinationMatchingMode.Exact)
    {
    }

    public override IEnumerable<IKeyBinding> DefaultKeyBindings => Default;

    /// <summary>
    /// Soft keys follow the Nokia layout defaults (F1, F2), so the same keys work on canvas and
    /// LCDUI screens.
    /// </summary>
    public static IKeyBinding[] Default =
    [
        new KeyBinding(InputKey.Up, LCDUIAction.PrevItem),
        new KeyBinding(InputKey.Down, LCDUIAction.NextItem),
        new KeyBinding(InputKey.Enter, LCDUIAction.ItemTrigger),
        new KeyBinding(InputKey.Space, LCDUIAction.ItemTrigger),
        new KeyBinding(InputKey.Enter.WithShift(), LCDUIAction.ItemMenu),
        new KeyBinding(InputKey.F1, LCDUIAction.CommandLeft),
        new KeyBinding(InputKey.F3, LCDUIAction.CommandCenter),
        new KeyBinding(InputKey.F2, LCDUIAction.CommandRight),
    ];
}

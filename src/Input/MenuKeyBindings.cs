/*
 * Default key bindings for menu actions: F1, Ctrl+O and Ctrl+I. Matching is exact, so a binding
 * fires only when no other keys are held with it.
 */
using osu.Framework.Input;
using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input;

public class MenuKeyBindings : MLKeyBindings<MenuAction>
{
    public MenuKeyBindings()
        : base(SimultaneousBindingMode.Unique, KeyCombinationMatchingMode.Exact)
    {
    }

    public override IEnumerable<IKeyBinding> DefaultKeyBindings => Default;

    public static IKeyBinding[] Default =
    [
        new KeyBinding(InputKey.F1, MenuAction.About),
        new KeyBinding(InputKey.O.WithCtrl(), MenuAction.Settings),
        new KeyBinding(InputKey.I.WithCtrl(), MenuAction.InputSettings),
    ];
}

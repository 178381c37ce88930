/*
 * Declares the default global interface bindings for confirm, return, options, moving between
 * items, menu and delete. It covers keyboard, mouse, joystick and tablet inputs. Callers choose
 * whether the container takes input ahead of others.
 */
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using System.Collections.Generic;

namespace MahoLator.Game.Input;

/// <summary>
/// Unique mode lets different actions be held together but reports each action only once. With
/// Exact matching, a combination fires only when no extra keys are held.
/// </summary>
public class GlobalKeyBindings(bool prioritised = false) : MLKeyBindings<GlobalAction>(SimultaneousBindingMode.Unique, KeyCombinationMatchingMode.Exact)
{
    /// <summary>
    /// The priority is fixed by the constructor argument for the lifetime of the instance.
    /// </summary>
    protected override bool Prioritised => prioritised;

    /// <summary>
    /// Because matching is exact, Shift+Enter triggers OptionsFocused but not Confirm, and
    /// Shift+Tab triggers MovePrev but not MoveNext. Horizontal and vertical arrows share actions:
    /// Left and Up both move to the previous item.
    /// </summary>
    public override IEnumerable<IKeyBinding> DefaultKeyBindings { get; } =
    [
        new KeyBinding(InputKey.Enter, GlobalAction.Confirm),
        new KeyBinding(InputKey.KeypadEnter, GlobalAction.Confirm),
        new KeyBinding(InputKey.FirstJoystickButton + 2, GlobalAction.Confirm),
        new KeyBinding(InputKey.FirstTabletAuxiliaryButton + 1, GlobalAction.Confirm),
        new KeyBinding(InputKey.Escape, GlobalAction.Return),
        new KeyBinding(InputKey.FirstJoystickButton + 3, GlobalAction.Return),
        new KeyBinding(InputKey.FirstTabletAuxiliaryButton + 2, GlobalAction.Return),
        new KeyBinding(new KeyCombination(InputKey.Shift, InputKey.Enter), GlobalAction.OptionsFocused),
        new KeyBinding(InputKey.FirstJoystickButton + 1, GlobalAction.OptionsFocused),
        new KeyBinding(InputKey.FirstTabletAuxiliaryButton + 3, GlobalAction.OptionsFocused),
        new KeyBinding(InputKey.MouseRight, GlobalAction.OptionsPositional),
        new KeyBinding(InputKey.FirstTabletPenButton + 2, GlobalAction.OptionsPositional),
        new KeyBinding(InputKey.Left, GlobalAction.MovePrev),
        new KeyBinding(InputKey.Up, GlobalAction.MovePrev),
        new KeyBinding(InputKey.FirstJoystickHatLeftButton + 1, GlobalAction.MovePrev),
        new KeyBinding(InputKey.FirstJoystickHatUpButton + 1, GlobalAction.MovePrev),
        new KeyBinding(new KeyCombination(InputKey.Shift, InputKey.Tab), GlobalAction.MovePrev),
        new KeyBinding(InputKey.Right, GlobalAction.MoveNext),
        new KeyBinding(InputKey.Down, GlobalAction.MoveNext),
        new KeyBinding(InputKey.FirstJoystickHatRightButton + 1, GlobalAction.MoveNext),
        new KeyBinding(InputKey.FirstJoystickHatDownButton + 1, GlobalAction.MoveNext),
        new KeyBinding(InputKey.Tab, GlobalAction.MoveNext),
        new KeyBinding(new KeyCombination(InputKey.Control, InputKey.M), GlobalAction.Menu),
        new KeyBinding(InputKey.FirstJoystickButton + 4, GlobalAction.Menu),
        new KeyBinding(InputKey.FirstTabletAuxiliaryButton + 4, GlobalAction.Menu),
        new KeyBinding(InputKey.Delete, GlobalAction.DeleteFocused),
    ];
}

// Stand-in for osu!framework's key bindings: combinations, matching and dispatch to IKeyBindingHandler<T>.
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Events;
using osu.Framework.Input.States;
using osuTK;
using osuTK.Input;

namespace osu.Framework.Input.Bindings;

/// <summary>
/// Key combinations, how they match the held keys, and containers that turn key downs and ups into
/// action presses and releases for IKeyBindingHandler&lt;T&gt; drawables, with the focused handler
/// first.
/// </summary>
public enum KeyCombinationMatchingMode
{
    Any,
    Exact,
    Modifiers,
}

public enum SimultaneousBindingMode
{
    None,
    Unique,
    All,
}

public interface IKeyBinding
{
    KeyCombination KeyCombination { get; set; }
    object Action { get; set; }
}

public class KeyBinding : IKeyBinding
{
    public KeyCombination KeyCombination { get; set; }
    public object Action { get; set; }

    public KeyBinding(KeyCombination keys, object action)
    {
        KeyCombination = keys;
        Action = action;
    }

    public override string ToString() => $"{KeyCombination} : {Action}";
}

public interface IKeyBindingHandler<T>
    where T : struct
{
    bool OnPressed(KeyBindingPressEvent<T> e);
    void OnReleased(KeyBindingReleaseEvent<T> e);
}

public readonly struct KeyCombination : IEquatable<KeyCombination>
{
    public readonly InputKey[] Keys;

    public KeyCombination(params InputKey[] keys)
    {
        Keys = (keys ?? Array.Empty<InputKey>()).Where(k => k != InputKey.None).Distinct().OrderBy(k => k).ToArray();
    }

    public KeyCombination(IEnumerable<InputKey> keys)
        : this(keys.ToArray())
    {
    }

    /// <summary>Parses the output of <see cref="ToString"/> (numbers joined by commas); key names joined by '+' are read too.</summary>
    public KeyCombination(string keys)
        : this(string.IsNullOrWhiteSpace(keys)
            ? Array.Empty<InputKey>()
            : keys.Split(',', '+').Select(k => k.Trim()).Where(k => k.Length > 0)
                  .Select(k => int.TryParse(k, out int i) ? (InputKey)i : Enum.Parse<InputKey>(k, true)).ToArray())
    {
    }

    public static implicit operator KeyCombination(InputKey key) => new KeyCombination(key);
    public static implicit operator KeyCombination(InputKey[] keys) => new KeyCombination(keys);
    public static implicit operator KeyCombination(string keys) => new KeyCombination(keys);

    public override string ToString() => string.Join(',', (Keys ?? Array.Empty<InputKey>()).Select(k => (int)k));

    public bool Equals(KeyCombination other) => (Keys ?? Array.Empty<InputKey>()).SequenceEqual(other.Keys ?? Array.Empty<InputKey>());
    public override bool Equals(object? obj) => obj is KeyCombination k && Equals(k);
    public override int GetHashCode() => ToString().GetHashCode();
    public static bool operator ==(KeyCombination a, KeyCombination b) => a.Equals(b);
    public static bool operator !=(KeyCombination a, KeyCombination b) => !a.Equals(b);

    public static bool IsModifierKey(InputKey key) => key is >= InputKey.Shift and <= InputKey.RSuper;

    /// <summary>The generic modifier (Control for LControl, ...) or the key itself.</summary>
    public static InputKey Generic(InputKey key) => key switch
    {
        InputKey.LShift or InputKey.RShift => InputKey.Shift,
        InputKey.LControl or InputKey.RControl => InputKey.Control,
        InputKey.LAlt or InputKey.RAlt => InputKey.Alt,
        InputKey.LSuper or InputKey.RSuper => InputKey.Super,
        _ => key,
    };

    private static bool covers(InputKey bound, InputKey pressed) => bound == pressed || bound == Generic(pressed);

    /// <summary>Whether the held keys trigger this combination under the matching mode.</summary>
    public bool IsPressed(ICollection<InputKey> held, KeyCombinationMatchingMode mode)
    {
        var keys = Keys ?? Array.Empty<InputKey>();
        if (keys.Length == 0) return false;
        if (!keys.All(k => held.Any(h => covers(k, h)))) return false;

        return mode switch
        {
            KeyCombinationMatchingMode.Exact => held.All(h => keys.Any(k => covers(k, h))),
            KeyCombinationMatchingMode.Modifiers => held.Where(IsModifierKey).All(h => keys.Any(k => covers(k, h))),
            _ => true,
        };
    }

    /// <summary>
    /// This map is built by matching enum member names. A Key whose name has no InputKey twin gives
    /// the enum's default value from FromKey, and an InputKey with no twin gives null from ToKey.
    /// The framework maps keys with an explicit switch instead.
    /// </summary>
    private static readonly Dictionary<Key, InputKey> fromKey = Enum.GetValues<InputKey>()
        .Where(k => k is > InputKey.Super and < InputKey.FirstMouseButton)
        .Select(k => (ok: Enum.TryParse<Key>(k.ToString(), out var key), key, k)).Where(x => x.ok)
        .GroupBy(x => x.key).ToDictionary(g => g.Key, g => g.First().k);

    private static readonly Dictionary<InputKey, Key> toKey = fromKey.ToDictionary(p => p.Value, p => p.Key);

    public static InputKey FromKey(Key key) => fromKey.GetValueOrDefault(key);

    public static Key? ToKey(InputKey key) => toKey.TryGetValue(key, out var k) ? k : null;

    public static InputKey FromMouseButton(MouseButton button) => button switch
    {
        MouseButton.Left => InputKey.MouseLeft,
        MouseButton.Middle => InputKey.MouseMiddle,
        MouseButton.Right => InputKey.MouseRight,
        _ => InputKey.ExtraMouseButton1 + (button - MouseButton.Button1),
    };

    public static InputKey FromJoystickButton(JoystickButton button) => InputKey.FirstJoystickButton + (int)button;
    public static InputKey FromMidiKey(MidiKey key) => InputKey.FirstMidiKey + (key - MidiKey.A0);
    public static InputKey FromTabletPenButton(TabletPenButton button) => InputKey.FirstTabletPenButton + (int)button;
    public static InputKey FromTabletAuxiliaryButton(TabletAuxiliaryButton button) => InputKey.FirstTabletAuxiliaryButton + (int)button;

    public static IEnumerable<InputKey> FromScrollDelta(Vector2 delta)
    {
        if (delta.Y > 0) yield return InputKey.MouseWheelUp;
        if (delta.Y < 0) yield return InputKey.MouseWheelDown;
        if (delta.X > 0) yield return InputKey.MouseWheelRight;
        if (delta.X < 0) yield return InputKey.MouseWheelLeft;
    }

    public static KeyCombination FromInputState(InputState state, Vector2? scrollDelta = null) =>
        new KeyCombination(state.Keys.Concat(scrollDelta is Vector2 d ? FromScrollDelta(d) : Enumerable.Empty<InputKey>()));
}

/// <summary>Non-generic base, so the input manager can walk binding containers of any action type.</summary>
public abstract class KeyBindingContainer : Container
{
    protected virtual bool Prioritised => false;
    internal bool IsPrioritised => Prioritised;

    internal abstract bool HandleKeyDown(InputState state, InputKey key);
    internal abstract void HandleKeyUp(InputState state, InputKey key);
}

/// <summary>
/// No repeat presses are ever sent here. The framework's container can resend a held binding's
/// press with Repeat set when SendRepeats is on.
/// </summary>
public abstract class KeyBindingContainer<T> : KeyBindingContainer
    where T : struct
{
    private readonly SimultaneousBindingMode simultaneousMode;
    private readonly KeyCombinationMatchingMode matchingMode;
    private readonly List<(IKeyBinding binding, T action, IKeyBindingHandler<T>? handler)> pressed = new List<(IKeyBinding, T, IKeyBindingHandler<T>?)>();

    protected KeyBindingContainer(SimultaneousBindingMode simultaneousMode = SimultaneousBindingMode.None, KeyCombinationMatchingMode matchingMode = KeyCombinationMatchingMode.Any)
    {
        this.simultaneousMode = simultaneousMode;
        this.matchingMode = matchingMode;
        RelativeSizeAxes = Axes.Both;
    }

    public IEnumerable<IKeyBinding> KeyBindings { get; set; } = null!;

    public abstract IEnumerable<IKeyBinding> DefaultKeyBindings { get; }

    protected virtual void ReloadMappings() => KeyBindings = DefaultKeyBindings;

    protected override void LoadComplete()
    {
        base.LoadComplete();
        ReloadMappings();
    }

    /// <summary>The handlers in this subtree, focused first, then front-most first; this container last.</summary>
    private List<IKeyBindingHandler<T>> handlers()
    {
        var list = new List<Drawable>();
        InputManager.BuildQueue(this, list, false);
        var focused = GetContainingInputManager()?.FocusedDrawable;
        var result = list.OfType<IKeyBindingHandler<T>>().ToList();
        if (focused is IKeyBindingHandler<T> fh && result.Remove(fh)) result.Insert(0, fh);
        return result;
    }

    internal override bool HandleKeyDown(InputState state, InputKey key)
    {
        if (KeyBindings == null) return false;

        var candidates = KeyBindings.Where(b => b.KeyCombination.Keys?.Any(k => k == key || k == KeyCombination.Generic(key)) == true
                                                && b.KeyCombination.IsPressed(state.Keys, matchingMode))
                                    .OrderByDescending(b => b.KeyCombination.Keys.Length).ToList();
        if (candidates.Count == 0) return false;

        if (simultaneousMode == SimultaneousBindingMode.None)
            foreach (var p in pressed.ToList()) release(state, p);

        foreach (var b in candidates)
        {
            if (b.Action is not T action) continue;
            if (simultaneousMode == SimultaneousBindingMode.Unique && pressed.Any(p => p.action.Equals(action))) continue;

            IKeyBindingHandler<T>? handledBy = null;
            foreach (var h in handlers())
            {
                if (h.OnPressed(new KeyBindingPressEvent<T>(state, action)))
                {
                    handledBy = h;
                    break;
                }
            }

            pressed.Add((b, action, handledBy));
            if (handledBy != null && simultaneousMode != SimultaneousBindingMode.All) return true;
        }

        return pressed.Any(p => p.handler != null);
    }

    internal override void HandleKeyUp(InputState state, InputKey key)
    {
        foreach (var p in pressed.ToList())
            if (!p.binding.KeyCombination.IsPressed(state.Keys, KeyCombinationMatchingMode.Any))
                release(state, p);
    }

    private void release(InputState state, (IKeyBinding binding, T action, IKeyBindingHandler<T>? handler) p)
    {
        pressed.Remove(p);
        p.handler?.OnReleased(new KeyBindingReleaseEvent<T>(state, p.action));
    }
}

/// <summary>
/// This stub uses a fixed, Control-based list and leaves Prioritised false. The framework's
/// container takes its bindings from the game host (Super-based on macOS) and overrides Prioritised
/// to true.
/// </summary>
public class PlatformActionContainer : KeyBindingContainer<PlatformAction>
{
    public PlatformActionContainer()
        : base(SimultaneousBindingMode.None, KeyCombinationMatchingMode.Modifiers)
    {
    }

    public override IEnumerable<IKeyBinding> DefaultKeyBindings => new[]
    {
        new KeyBinding(new[] { InputKey.Control, InputKey.X }, PlatformAction.Cut),
        new KeyBinding(new[] { InputKey.Control, InputKey.C }, PlatformAction.Copy),
        new KeyBinding(new[] { InputKey.Control, InputKey.V }, PlatformAction.Paste),
        new KeyBinding(new[] { InputKey.Shift, InputKey.Insert }, PlatformAction.Paste),
        new KeyBinding(new[] { InputKey.Control, InputKey.A }, PlatformAction.SelectAll),
        new KeyBinding(new[] { InputKey.Control, InputKey.Z }, PlatformAction.Undo),
        new KeyBinding(new[] { InputKey.Control, InputKey.Y }, PlatformAction.Redo),
        new KeyBinding(InputKey.BackSpace, PlatformAction.DeleteBackwardChar),
        new KeyBinding(InputKey.Delete, PlatformAction.DeleteForwardChar),
        new KeyBinding(InputKey.Left, PlatformAction.MoveBackwardChar),
        new KeyBinding(InputKey.Right, PlatformAction.MoveForwardChar),
        new KeyBinding(InputKey.Home, PlatformAction.MoveBackwardLine),
        new KeyBinding(InputKey.End, PlatformAction.MoveForwardLine),
    };
}

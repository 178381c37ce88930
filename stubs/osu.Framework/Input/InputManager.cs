// Stand-in for osu!framework's InputManager: focus, hover, clicks, keys and text routed through the drawable tree.
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osu.Framework.Input.States;
using osuTK;
using osuTK.Input;

namespace osu.Framework.Input;

/// <summary>A drawable that takes typed text (the console's <c>type</c> command goes to the focused one).</summary>
public interface ITextInputTarget
{
    /// <summary>
    /// Routes input that callers raise through PressKey, ReleaseKey, MoveMouseTo, Click and
    /// TypeText to the drawable tree. No input handler or device is read, so held keys and the
    /// mouse change only through these calls.
    /// </summary>
    void TypeText(string text);
}

public class InputManager : Container
{
    public Drawable? FocusedDrawable { get; private set; }
    public InputState CurrentState { get; } = new InputState();

    private readonly List<Drawable> hovered = new List<Drawable>();

    /// <summary>The drawables under the mouse that took hover, front-most first.</summary>
    public IReadOnlyList<Drawable> HoveredDrawables => hovered;

    public InputManager() => RelativeSizeAxes = Axes.Both;

    /// <summary>Collects the drawables under <paramref name="root"/> front-most first, children before their parents.</summary>
    internal static void BuildQueue(Drawable root, List<Drawable> result, bool positional, Vector2? at = null)
    {
        var pre = new List<Drawable>();
        walk(root);
        pre.Reverse();
        result.AddRange(pre);

        void walk(Drawable d)
        {
            if (d.IsDisposed || d.LoadState < LoadState.Ready) return;
            if (positional ? !d.PropagatePositionalInputSubTree : !d.PropagateNonPositionalInputSubTree) return;

            if (d is KeyBindingContainer || (positional ? d.HandlePositionalInput && (at == null || d.ReceivePositionalInputAt(at.Value)) : d.HandleNonPositionalInput))
                pre.Add(d);

            if (d is CompositeDrawable c)
                foreach (var child in c.InternalChildren)
                    walk(child);
        }
    }

    private bool inTree(Drawable d)
    {
        if (d.IsDisposed) return false;
        for (Drawable? p = d; p != null; p = p.Parent)
            if (p == this) return true;
        return false;
    }

    public bool ChangeFocus(Drawable? potentialFocusTarget)
    {
        if (potentialFocusTarget == FocusedDrawable) return true;
        if (potentialFocusTarget != null && (!potentialFocusTarget.AcceptsFocus || !inTree(potentialFocusTarget))) return false;

        var previous = FocusedDrawable;
        FocusedDrawable = potentialFocusTarget;
        if (previous != null)
        {
            previous.HasFocus = false;
            previous.TriggerEvent(new FocusLostEvent(CurrentState));
        }

        if (potentialFocusTarget != null)
        {
            potentialFocusTarget.HasFocus = true;
            potentialFocusTarget.TriggerEvent(new FocusEvent(CurrentState));
        }

        return true;
    }

    protected override void Update()
    {
        base.Update();
        if (FocusedDrawable != null && !inTree(FocusedDrawable)) ChangeFocus(null);
        hovered.RemoveAll(h => !inTree(h));
    }

    /// <summary>Non-positional order: the focused drawable, prioritised binding containers, then front-most first.</summary>
    private List<Drawable> keyQueue()
    {
        var q = new List<Drawable>();
        BuildQueue(this, q, false);
        q.Remove(this);
        var first = q.Where(d => d is KeyBindingContainer k && k.IsPrioritised).ToList();
        if (FocusedDrawable != null && inTree(FocusedDrawable)) first.Insert(0, FocusedDrawable);
        return first.Concat(q.Except(first)).ToList();
    }

    /// <summary>A generic modifier is held as its left key.</summary>
    private static InputKey specific(InputKey key) => !KeyCombination.IsModifierKey(key) || key != KeyCombination.Generic(key) ? key
        : key switch { InputKey.Shift => InputKey.LShift, InputKey.Control => InputKey.LControl, InputKey.Alt => InputKey.LAlt, _ => InputKey.LSuper };

    public void PressKey(InputKey key)
    {
        key = specific(key);
        // A key that is already held returns here. Holding a key therefore never raises a repeat
        // KeyDown, where the framework sends repeats with Repeat set.
        if (!CurrentState.Keys.Add(key)) return;
        CurrentState.Keys.Add(KeyCombination.Generic(key));

        var osuKey = KeyCombination.ToKey(key);

        foreach (var d in keyQueue())
        {
            if (d is KeyBindingContainer kbc)
            {
                if (kbc.HandleKeyDown(CurrentState, key)) return;
            }
            else if (osuKey != null && d.TriggerEvent(new KeyDownEvent(CurrentState, osuKey.Value)))
                return;
        }
    }

    public void ReleaseKey(InputKey key)
    {
        key = specific(key);
        if (!CurrentState.Keys.Remove(key)) return;

        var generic = KeyCombination.Generic(key);
        if (generic != key && !CurrentState.Keys.Any(k => k != generic && KeyCombination.Generic(k) == generic)) CurrentState.Keys.Remove(generic);

        var osuKey = KeyCombination.ToKey(key);

        foreach (var d in keyQueue())
        {
            if (d is KeyBindingContainer kbc) kbc.HandleKeyUp(CurrentState, key);
            else if (osuKey != null) d.TriggerEvent(new KeyUpEvent(CurrentState, osuKey.Value));
        }
    }

    /// <summary>Presses the keys in order, runs <paramref name="hold"/> while they are down, then releases them in reverse.</summary>
    public void PressCombination(IEnumerable<InputKey> keys, Action? hold = null)
    {
        var list = keys.ToList();
        foreach (var k in list) PressKey(k);
        hold?.Invoke();
        for (int i = list.Count - 1; i >= 0; i--) ReleaseKey(list[i]);
    }

    public void TypeText(string text)
    {
        if (FocusedDrawable is ITextInputTarget t) t.TypeText(text);
    }

    /// <summary>Moves the mouse, raising hover and hover-lost through the positional queue.</summary>
    public void MoveMouseTo(Vector2 screenSpacePosition, IEnumerable<Drawable>? targets = null)
    {
        var delta = screenSpacePosition - CurrentState.Mouse.Position;
        CurrentState.Mouse.Position = screenSpacePosition;

        var q = targets?.ToList() ?? positionalQueue();
        var newHovered = new List<Drawable>();
        foreach (var d in q.Where(d => d is not KeyBindingContainer || d.HandlePositionalInput))
        {
            newHovered.Add(d);
            if (d.IsHovered) continue;
            d.IsHovered = true;
            if (d.TriggerEvent(new HoverEvent(CurrentState))) break;
        }

        foreach (var d in hovered.Except(newHovered).ToList())
        {
            d.IsHovered = false;
            d.TriggerEvent(new HoverLostEvent(CurrentState));
        }

        hovered.Clear();
        hovered.AddRange(newHovered);

        foreach (var d in newHovered)
            if (d.TriggerEvent(new MouseMoveEvent(CurrentState, delta)))
                break;
    }

    private List<Drawable> positionalQueue()
    {
        var q = new List<Drawable>();
        BuildQueue(this, q, true, CurrentState.Mouse.Position);
        return q;
    }

    /// <summary>A full click at the current mouse position: down, focus, <paramref name="hold"/>, up, then a click for the left button.</summary>
    public void Click(MouseButton button, IEnumerable<Drawable>? targets = null, Action? hold = null)
    {
        // No drag or double-click events are raised, and the mouse is not moved. The framework's
        // button handling also tracks drags and double clicks.
        var q = targets?.ToList() ?? positionalQueue();
        var pos = CurrentState.Mouse.Position;
        var mouseKey = KeyCombination.FromMouseButton(button);
        CurrentState.Keys.Add(mouseKey);

        var downQueue = new List<Drawable>();
        foreach (var d in q)
        {
            downQueue.Add(d);
            if (d is KeyBindingContainer kbc ? kbc.HandleKeyDown(CurrentState, mouseKey) : d.TriggerEvent(new MouseDownEvent(CurrentState, button, pos))) break;
        }

        if (button == MouseButton.Left)
            ChangeFocus(q.FirstOrDefault(d => d.AcceptsFocus));

        hold?.Invoke();
        CurrentState.Keys.Remove(mouseKey);
        foreach (var d in downQueue)
        {
            if (d is KeyBindingContainer kbc) kbc.HandleKeyUp(CurrentState, mouseKey);
            else d.TriggerEvent(new MouseUpEvent(CurrentState, button, pos));
        }

        // Only the left button clicks; the others are just pressed and released.
        if (button == MouseButton.Left)
            foreach (var d in q)
                if (d is not KeyBindingContainer && d.TriggerEvent(new ClickEvent(CurrentState, button, pos)))
                    break;
    }
}

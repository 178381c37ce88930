// Stand-in for osu!framework's screens: a stack with push and exit, their events, and a true OnExiting that blocks.
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace osu.Framework.Screens;

/// <summary>
/// Unlike osu!framework, which throws `ScreenNotCurrentException`, this stub's exit paths never
/// throw. `Exit()` does nothing when the stack is empty. `screen.Exit()` does nothing for a screen
/// that is not on a stack. `Exit(IScreen)` on a screen that is not current exits it together with
/// every screen above it.
/// </summary>
public interface IScreen : IDrawable
{
    bool ValidForResume { get; set; }
    void OnEntering(ScreenTransitionEvent e);
    bool OnExiting(ScreenExitEvent e);
    void OnSuspending(ScreenTransitionEvent e);
    void OnResuming(ScreenTransitionEvent e);
}

public class ScreenTransitionEvent
{
    public IScreen? Last { get; }
    public IScreen? Next { get; }

    public ScreenTransitionEvent(IScreen? last, IScreen? next)
    {
        Last = last;
        Next = next;
    }
}

public class ScreenExitEvent : ScreenTransitionEvent
{
    public IScreen? Destination { get; }

    public ScreenExitEvent(IScreen? last, IScreen? next, IScreen? destination)
        : base(last, next) => Destination = destination;
}

public class Screen : CompositeDrawable, IScreen
{
    public bool ValidForResume { get; set; } = true;

    internal ScreenStack? Stack;

    public Screen()
    {
        RelativeSizeAxes = Axes.Both;
        Anchor = Anchor.Centre;
        Origin = Anchor.Centre;
    }

    public override bool PropagatePositionalInputSubTree => base.PropagatePositionalInputSubTree && this.IsCurrentScreen();
    public override bool PropagateNonPositionalInputSubTree => base.PropagateNonPositionalInputSubTree && this.IsCurrentScreen();

    public virtual void OnEntering(ScreenTransitionEvent e)
    {
    }

    public virtual bool OnExiting(ScreenExitEvent e) => false;

    public virtual void OnSuspending(ScreenTransitionEvent e)
    {
    }

    public virtual void OnResuming(ScreenTransitionEvent e)
    {
    }
}

public class ScreenStack : CompositeDrawable
{
    public delegate void ScreenChangedDelegate(IScreen lastScreen, IScreen newScreen);

    public event ScreenChangedDelegate? ScreenPushed;
    public event ScreenChangedDelegate? ScreenExited;

    private readonly List<Screen> stack = new List<Screen>();
    private readonly List<Screen> pending = new List<Screen>();

    /// <summary>Screens pushed before the stack loaded are pushed once it has its dependencies.</summary>
    private protected override void LoadChildren()
    {
        base.LoadChildren();
        foreach (var s in pending.ToList()) Push(null, s);
        pending.Clear();
    }

    public ScreenStack()
    {
        RelativeSizeAxes = Axes.Both;
    }

    public ScreenStack(IScreen baseScreen)
        : this() => Push(baseScreen);

    public IScreen? CurrentScreen => stack.Count > 0 ? stack[^1] : null;

    public void Push(IScreen screen) => Push(null, screen);

    /// <summary>Loads the screen with the dependencies of the screen it was pushed from (else the stack's), then shows it.</summary>
    internal void Push(IScreen? source, IScreen newScreen)
    {
        if (newScreen is not Screen screen) throw new ArgumentException("Screens must derive from Screen.", nameof(newScreen));
        if (screen.Stack != null) throw new InvalidOperationException("A screen can be pushed only once.");
        if (LoadState == LoadState.NotLoaded)
        {
            pending.Add(screen);
            return;
        }

        var last = CurrentScreen;
        screen.Stack = this;

        // Loads the new screen at once on the calling thread, so it is current as soon as Push
        // returns; osu!framework loads a pushed screen asynchronously and shows it only once that
        // load finishes.
        screen.Load(source is Drawable from && from.LoadState >= LoadState.Ready ? from.Dependencies : Dependencies);

        if (last != null) last.OnSuspending(new ScreenTransitionEvent(last, screen));
        stack.Add(screen);
        AddInternal(screen);
        screen.OnEntering(new ScreenTransitionEvent(last, screen));
        ScreenPushed?.Invoke(last!, screen);
    }

    /// <summary>Exits the current screen.</summary>
    public void Exit()
    {
        if (CurrentScreen != null) Exit(CurrentScreen);
    }

    /// <summary>Exits the given screen and the ones above it. A true from OnExiting stops it.</summary>
    internal bool Exit(IScreen screen)
    {
        if (screen is not Screen s || !stack.Contains(s)) return false;
        while (stack.Count > 0)
        {
            var current = stack[^1];
            if (!exitCurrent()) return false;
            if (current == s) break;
        }

        while (stack.Count > 0 && !stack[^1].ValidForResume)
            if (!exitCurrent())
                break;

        return true;
    }

    private bool exitCurrent()
    {
        var current = stack[^1];
        var next = stack.Count > 1 ? stack[^2] : null;
        if (current.OnExiting(new ScreenExitEvent(current, next, next))) return false;

        stack.RemoveAt(stack.Count - 1);
        current.ValidForResume = false;
        current.Expire();
        ScreenExited?.Invoke(current, next!);
        next?.OnResuming(new ScreenTransitionEvent(current, next));
        return true;
    }

    protected override void Dispose(bool isDisposing)
    {
        stack.Clear();
        base.Dispose(isDisposing);
    }
}

public static class ScreenExtensions
{
    private static ScreenStack stackOf(IScreen screen) =>
        (screen as Screen)?.Stack ?? throw new InvalidOperationException("The screen is not on a stack.");

    public static void Push(this IScreen screen, IScreen newScreen) => stackOf(screen).Push(screen, newScreen);

    public static void Exit(this IScreen screen)
    {
        if (screen is Screen { Stack: { } stack }) stack.Exit(screen);
    }

    public static bool IsCurrentScreen(this IScreen screen) => (screen as Screen)?.Stack?.CurrentScreen == screen;

    public static Drawable AsDrawable(this IScreen screen) => (Drawable)screen;
}

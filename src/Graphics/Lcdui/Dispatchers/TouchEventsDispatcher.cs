using MahoLator.Game.EventsV2;
using MahoLator.Game.EventsV2.Trackers;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osuTK;
using osuTK.Input;

namespace MahoLator.Game.Graphics.Lcdui.Dispatchers;

/// <summary>
/// Lies over the canvas and turns left-button pointer input into touches in canvas pixels, unless
/// touch input was toggled off.
/// </summary>
public partial class TouchEventsDispatcher : Drawable, IKeyBindingHandler<RunnerAction>
{
    [Resolved]
    private EventRouterV2 router { get; set; } = null!;

    [Resolved]
    private DrawableDisplay display { get; set; } = null!;

    private bool pressed;
    private bool blocked;
    private (int, int) last;

    public TouchEventsDispatcher()
    {
        RelativeSizeAxes = Axes.Both;
    }

    /// <summary>
    /// The canvas is stretched over this drawable, so a position scales by the display size; it is
    /// clamped to the canvas.
    /// </summary>
    private (int, int) toCanvas(Vector2 local)
    {
        var size = display.FullscreenSize.Value;
        int x = (int)(local.X / DrawWidth * size.X);
        int y = (int)(local.Y / DrawHeight * size.Y);
        return (Math.Clamp(x, 0, Math.Max(size.X - 1, 0)), Math.Clamp(y, 0, Math.Max(size.Y - 1, 0)));
    }

    private void send((int x, int y) p, TouchState state)
    {
        last = p;
        router.Touch(p.x, p.y, state);
    }

    protected override bool OnMouseDown(MouseDownEvent e)
    {
        if (e.Button != MouseButton.Left || blocked)
            return false;

        pressed = true;
        send(toCanvas(e.MousePosition), TouchState.Pressed);
        return true;
    }

    /// <summary>
    /// Moves within one canvas pixel are not sent.
    /// </summary>
    protected override bool OnMouseMove(MouseMoveEvent e)
    {
        if (!pressed)
            return false;

        var p = toCanvas(e.MousePosition);
        if (p != last)
            send(p, TouchState.Moved);
        return true;
    }

    protected override void OnMouseUp(MouseUpEvent e)
    {
        if (e.Button != MouseButton.Left || !pressed)
            return;

        pressed = false;
        send(toCanvas(e.MousePosition), TouchState.Released);
    }

    public bool OnPressed(KeyBindingPressEvent<RunnerAction> e)
    {
        if (e.Action != RunnerAction.ToggleTouchInputBlock || e.Repeat)
            return false;

        blocked = !blocked;
        return true;
    }

    public void OnReleased(KeyBindingReleaseEvent<RunnerAction> e)
    {
    }
}

using MahoLator.Game.EventsV2;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics.Lcdui.Dispatchers;

/// <summary>
/// Sends the MIDlet's bound keys to the router as presses and releases of their Java key codes.
/// </summary>
public partial class KeyboardEventsDispatcher : Drawable, IKeyBindingHandler<MIDletActionV2>
{
    [Resolved]
    private EventRouterV2 router { get; set; } = null!;

    public KeyboardEventsDispatcher()
    {
        RelativeSizeAxes = Axes.Both;
    }

    /// <summary>
    /// Auto-repeat is not forwarded: the MIDlet sees one press until the release.
    /// </summary>
    public bool OnPressed(KeyBindingPressEvent<MIDletActionV2> e)
    {
        if (!e.Repeat)
            router.KeyPress(e.Action.KeyCode);
        return true;
    }

    public void OnReleased(KeyBindingReleaseEvent<MIDletActionV2> e)
    {
        router.KeyRelease(e.Action.KeyCode);
    }
}

/*
 * Deferred callback that carries a displayable and its new dimensions. Dispatching it turns them
 * into a DisplayableResizeEvent on the JVM event queue.
 */
#nullable enable

using javax.microedition.ams.events;
using MahoTrans.Runtime;

namespace MahoLator.Game.EventsV2.Callbacks;

public class ScreenResize : CallbackBase
{
    public Reference Displayable;
    public int Width;
    public int Height;

    public ScreenResize()
    { }

    public ScreenResize(Reference displayable, int width, int height)
    {
        Displayable = displayable;
        Width = width;
        Height = height;
    }

    public override void Dispatch(JvmState jvm)
    {
        // The lambda fills in the queued event instance, copying all three values unchanged. No
        // range check is made, so zero or negative sizes pass through as given.
        jvm.EventQueue.Enqueue<DisplayableResizeEvent>(x =>
        {
            x.Target = Displayable;
            x.Width = Width;
            x.Height = Height;
        });
    }
}

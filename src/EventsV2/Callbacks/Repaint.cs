/*
 * Deferred callback that, on dispatch, does not repaint directly: it enqueues a RepaintEvent
 * targeting the stored displayable on the JVM event queue.
 */
#nullable enable

using javax.microedition.ams.events;
using MahoTrans.Runtime;

namespace MahoLator.Game.EventsV2.Callbacks;

public class Repaint : CallbackBase
{
    public Reference Displayable;

    public Repaint()
    { }

    public Repaint(Reference displayable)
    {
        Displayable = displayable;
    }

    public override void Dispatch(JvmState jvm)
    {
        jvm.EventQueue.Enqueue<RepaintEvent>(x => x.Target = Displayable);
    }
}

/*
 * Deferred callback reporting that a displayable was shown or hidden. On dispatch it maps the flag
 * to a JVM event.
 */
#nullable enable

using javax.microedition.ams.events;
using MahoTrans.Runtime;

namespace MahoLator.Game.EventsV2.Callbacks;

public class ScreenStateChange : CallbackBase
{
    public Reference Displayable;
    public bool State;

    public ScreenStateChange()
    { }

    public ScreenStateChange(Reference displayable, bool state)
    {
        Displayable = displayable;
        State = state;
    }

    public override void Dispatch(JvmState jvm)
    {
        // Each dispatch queues exactly one event. True produces a DisplayableShownEvent and false
        // a DisplayableHiddenEvent, both targeting the same displayable.
        if (State)
            jvm.EventQueue.Enqueue<DisplayableShownEvent>(x => x.Target = Displayable);
        else
            jvm.EventQueue.Enqueue<DisplayableHiddenEvent>(x => x.Target = Displayable);
    }
}

/*
 * Deferred callback that, when dispatched, resolves the stored player reference to a PlayerImpl
 * and reports the end of media to it, passing the loop flag through.
 */
#nullable enable

using javax.microedition.media;
using MahoTrans.Runtime;

namespace MahoLator.Game.EventsV2.Callbacks;

public class MediaEnd : CallbackBase
{
    public Reference Player;
    public bool Loop;

    public MediaEnd() { }

    public MediaEnd(Reference player, bool loop)
    {
        Player = player;
        Loop = loop;
    }

    public override void Dispatch(JvmState jvm)
    {
        jvm.Resolve<PlayerImpl>(Player).OnMediaEnd(Loop);
    }
}

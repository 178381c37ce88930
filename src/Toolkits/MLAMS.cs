/*
 * Relays lifecycle callbacks to the game: a pause clears the router's MIDletActive flag, exit
 * invokes OnExit whatever the code, and other requests are ignored.
 */
using MahoLator.Game.EventsV2;
using MahoTrans.Abstractions;

namespace MahoLator.Game.Toolkits;

public class MLAMS(EventRouterV2 router) : IAmsCallbacks
{
    public Action? OnExit;
    
    public void MidletPaused()
    {
        router.MIDletActive.Value = false;
    }

    public void AskForResume()
    {
    }

    public void Exited(int code)
    {
        OnExit?.Invoke();
    }

    public void PlatformRequest(string url)
    {
    }
}

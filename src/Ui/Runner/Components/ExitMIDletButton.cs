/*
 * A runner bar button that asks the event router to destroy the running MIDlet.
 */
using MahoLator.Game.EventsV2;
using MahoLator.Game.EventsV2.Trackers;
using MahoLator.Game.Graphics.Toasts;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class ExitMIDletButton : RunnerBarButton
{
    [Resolved(CanBeNull = true)]
    private EventRouterV2? router { get; set; }

    public ExitMIDletButton() : base(RunnerAction.ExitMIDlet)
    {
        Icon = FontAwesome.Regular.StopCircle;
        // The router is optional, so without one in the dependency tree the click does nothing.
        Action = () => router?.ChangeMIDletState(MIDletStateChange.Destroy);
    }
}

/*
 * A 30-unit slot holding a pause and a resume button for the MIDlet, showing only the one that
 * fits the router's MIDlet-active flag; clicks send Pause or Resume state changes through the
 * router.
 */
using MahoLator.Game.EventsV2;
using MahoLator.Game.EventsV2.Trackers;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class PauseMIDletToggle : CompositeDrawable
{
    private readonly BindableBool midletActive = new(false);

    [Resolved]
    private EventRouterV2 router { get; set; } = null!;

    public PauseMIDletToggle()
    {
        Size = new Vector2(30);
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        // The local bindable follows the router's flag, so the visible button switches whenever
        // the router changes MIDletActive.
        midletActive.BindTo(router.MIDletActive);
        InternalChildren = new RunnerBarButton[]
        {
            new(RunnerAction.PauseMIDlet)
            {
                Icon = FontAwesome.Regular.PauseCircle,
                Action = () => router.ChangeMIDletState(MIDletStateChange.Pause)
            },
            new(RunnerAction.ResumeMIDlet)
            {
                Icon = FontAwesome.Regular.PlayCircle,
                Action = () => router.ChangeMIDletState(MIDletStateChange.Resume)
            }
        };
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        // Active hides resume (index 1) and shows pause (index 0), and inactive swaps them; the
        // current state is applied immediately.
        midletActive.BindValueChanged(e =>
        {
            InternalChildren[e.NewValue ? 1 : 0].Alpha = 0;
            InternalChildren[!e.NewValue ? 1 : 0].Alpha = 1;
        }, true);
    }
}

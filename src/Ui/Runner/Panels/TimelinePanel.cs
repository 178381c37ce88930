/*
 * Hosts a timeline drawable, with twice the horizontal layout weight of the other runner panels
 * shown here.
 */
using MahoLator.Game.Graphics.Timeline;
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Panels;

public partial class TimelinePanel : RunnerPanel
{
    public TimelinePanel()
    {
        InternalChild = new DrawableTimeline();
    }

    public override float HorizontalWeight => 2f;
}

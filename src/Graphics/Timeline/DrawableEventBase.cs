/*
 * Provides the shared layout for timeline events: a top-centred origin, full lane height, and
 * width taken from content.
 */
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Graphics.Timeline;

public partial class DrawableEventBase : CompositeDrawable
{
    public DrawableEventBase()
    {
        Origin = osu.Framework.Graphics.Anchor.TopCentre;
        RelativeSizeAxes = osu.Framework.Graphics.Axes.Y;
        AutoSizeAxes = osu.Framework.Graphics.Axes.X;
        // AlwaysPresent keeps the drawable updated and laid out even while it is fully
        // transparent.
        AlwaysPresent = true;
    }
}

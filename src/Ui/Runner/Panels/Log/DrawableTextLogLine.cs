/*
 * A log line that shows the base class's icon next to wrapping text; the text flow fills the row's
 * width and grows in height to fit.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Ui.Runner.Panels.Log;

public class DrawableTextLogLine : DrawableLogLine
{
    public DrawableTextLogLine(IconUsage icon, string text) : base(icon)
    {
        Content.Add(new TextFlowContainer
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Text = text
        });
    }
}

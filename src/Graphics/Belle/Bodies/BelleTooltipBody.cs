using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;

namespace MahoLator.Game.Graphics.Belle.Bodies;

public partial class BelleTooltipBody : CompositeDrawable
{
    /// <summary>
    /// Fills the auto-sized tooltip: a small rounded plate in the ticker colours with a thin light
    /// outline.
    /// </summary>
    public BelleTooltipBody()
    {
        RelativeSizeAxes = Axes.Both;
        Masking = true;
        CornerRadius = 4;
        MaskingSmoothness = 0.5f;
        BorderThickness = 1;
        BorderColour = BelleColors.TickerShadow;

        AddInternal(new Box
        {
            RelativeSizeAxes = Axes.Both,
            Colour = ColourInfo.GradientVertical(BelleColors.TickerLight, BelleColors.TickerDark),
        });
    }
}

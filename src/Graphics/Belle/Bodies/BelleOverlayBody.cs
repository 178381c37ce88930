using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;

namespace MahoLator.Game.Graphics.Belle.Bodies;

public partial class BelleOverlayBody : CompositeDrawable
{
    /// <summary>
    /// Fills its parent. Children draw in order: the shadow, the lighter rim, then the face inset
    /// 1.5 units, so the rim shows at the top and sides and the shadow as a line along the bottom.
    /// </summary>
    public BelleOverlayBody()
    {
        RelativeSizeAxes = Axes.Both;
        Masking = true;
        CornerRadius = 8;
        MaskingSmoothness = 0.5f;

        AddInternal(new Box
        {
            Name = "Shadow",
            RelativeSizeAxes = Axes.Both,
            Colour = BelleColors.AlertShadow,
        });

        AddInternal(new Container
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new MarginPadding { Bottom = 1.5f },
            Child = new Box
            {
                Name = "Rim",
                RelativeSizeAxes = Axes.Both,
                Colour = ColourInfo.GradientVertical(BelleColors.AlertHeaderBorder, BelleColors.AlertBackground),
            }
        });

        AddInternal(new Container
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new MarginPadding { Horizontal = 1.5f, Top = 1.5f, Bottom = 3 },
            Child = new Container
            {
                RelativeSizeAxes = Axes.Both,
                Masking = true,
                CornerRadius = 6.5f,
                MaskingSmoothness = 0.5f,
                Child = new Box
                {
                    Name = "Face",
                    RelativeSizeAxes = Axes.Both,
                    Colour = ColourInfo.GradientVertical(BelleColors.AlertHeaderTop, BelleColors.AlertBackground),
                }
            }
        });
    }
}

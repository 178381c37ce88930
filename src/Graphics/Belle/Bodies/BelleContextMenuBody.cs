/*
 * Draws the backdrop of a context menu inside a rounded outer mask. It holds a 20-unit strip in
 * the shadow colour at the bottom, a 45-unit header with a gradient rim and a gradient face, and a
 * plain body that fills the rest. Children are added back to front, so the strip lies under
 * everything and shows only where padding leaves gaps.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;

namespace MahoLator.Game.Graphics.Belle.Bodies;

public partial class BelleContextMenuBody : CompositeDrawable
{
    public BelleContextMenuBody()
    {
        RelativeSizeAxes = Axes.Both;
        Masking = true;
        CornerRadius = 6;
        MaskingSmoothness = 0.5f;

        // Only the lowest 1.5 units of this strip stay visible, below the body container's bottom
        // padding, and they form the lower edge.
        AddInternal(new Container
        {
            Masking = true,
            CornerRadius = 4,
            MaskingSmoothness = 0.5f,
            RelativeSizeAxes = Axes.X,
            Height = 20,
            Anchor = Anchor.BottomCentre,
            Origin = Anchor.BottomCentre,
            Child = new Box
            {
                Colour = BelleColors.MenuShadow,
                RelativeSizeAxes = Axes.Both,
            }
        });

        AddInternal(new Container
        {
            Name = "Header",
            RelativeSizeAxes = Axes.X,
            Height = 45,
            Children = new Drawable[]
            {
                new Box
                {
                    // This box fills the whole header. The inner face is padded 1.5 on the sides
                    // and top but not the bottom, so the border shows as a rim on three sides and
                    // blends into the body colour below.
                    RelativeSizeAxes = Axes.Both,
                    Name = "Border",
                    Colour = ColourInfo.GradientVertical(BelleColors.MenuTopBorder, BelleColors.MenuBody),
                },
                new Container
                {
                    RelativeSizeAxes = Axes.Both,
                    Name = "Header body",
                    Padding = new MarginPadding { Horizontal = 1.5f, Top = 1.5f },
                    Child = new Container
                    {
                        Masking = true,
                        CornerRadius = 4,
                        MaskingSmoothness = 0.5f,
                        RelativeSizeAxes = Axes.Both,
                        Child = new Box
                        {
                            RelativeSizeAxes = Axes.Both,
                            Colour = ColourInfo.GradientVertical(BelleColors.MenuTop, BelleColors.MenuBody),
                        }
                    },
                },
            }
        });

        AddInternal(new Container
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new MarginPadding { Bottom = 1.5f },
            Child = new Container
            {
                Name = "Body",
                Masking = true,
                CornerRadius = 6,
                MaskingSmoothness = 0.5f,
                RelativeSizeAxes = Axes.Both,
                Padding = new MarginPadding { Top = 45 },
                Child = new Box
                {
                    Colour = BelleColors.MenuBody,
                    RelativeSizeAxes = Axes.Both,
                }
            }
        });
    }
}
